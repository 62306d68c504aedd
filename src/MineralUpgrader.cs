/*
 * Lets the player raise a mineral upgrade level, capped at 10, by spending gems, and keeps a level
 * label and a price label in step with the stored level. AskUpgrade opens a yes/no popup, and
 * Upgrade works out the price, spends gems, raises and saves the level, and grants achievements.
 * Both labels are redrawn every frame from the shared start info, so they follow any change to the
 * level.
 */
using UnityEngine;

public class MineralUpgrader : MonoBehaviour {

	public UILabel price;

	public UILabel upgradeLevelLabel;

	void Start() {
		RefreshPriceLabel();
		
		RefreshMineralLabel();
	}
	
	void Update () {
		RefreshMineralLabel();
		
		RefreshPriceLabel();
	
	}

	public void AskUpgrade () {
		int t_mineralUpgrade = Singleton<DataManager>.Instance.StartInfo.mineralUpgrade;
        if (t_mineralUpgrade < 10)
        {
			// The popup is offered only below the cap, and it shows the current and next level.
			STM.I.PopupYesNo (this, Singleton<GameManager>.Instance.PopupParent(), "Upgrade", "Get Score\r\n" + t_mineralUpgrade + " ▶ " + (t_mineralUpgrade+1), "Upgrade", string.Empty);
			
		}
	}

	public void Upgrade(string nothing) {
        int t_mineralUpgrade = Singleton<DataManager>.Instance.StartInfo.mineralUpgrade;

        if (t_mineralUpgrade < 10)
        {
            StartInfo t_start_info = Singleton<DataManager>.Instance.StartInfo;
            int price = 200;
			int price_value = price;
			int growthRate = price / 5;

			// Uses the same price rule as RefreshPriceLabel: 200 plus 40 for each level above 1,
			// so level 3 costs 200+2*40=280, and levels 0 and 1 both cost 200.
			for (int i=1; i<t_mineralUpgrade; ++i)
				price_value += growthRate;
			
			// When the spend fails, the level is not changed and nothing is saved.
			if (Singleton<DataManager>.Instance.SpendGem(price_value))
			{
				++t_start_info.mineralUpgrade;
                                t_mineralUpgrade = Singleton<DataManager>.Instance.StartInfo.mineralUpgrade;                                

				StartCoroutine(Singleton<DataManager>.Instance.SaveMineralUpgradeInfo(true));
				StartCoroutine(Singleton<DataManager>.Instance.SaveGem ());

                // These checks are separate rather than else-if, so reaching level 10 also fires
                // the 5 and 1 achievements.
                if (t_mineralUpgrade >= 10)
                {
					Debug.Log("업적 10");
                    G.Platform.Game.SetAchievementComplete("achievement_upgrade_10_ore");
                    this.price.text = "MAX";
                }

                if (t_mineralUpgrade >= 5)
                {
					Debug.Log("업적 5");
					G.Platform.Game.SetAchievementComplete("achievement_upgrade_5_ore");
				}

                if (t_mineralUpgrade >= 1)
                {
					Debug.Log("업적 2");
					G.Platform.Game.SetAchievementComplete("achievement_upgrade_1_ore");
				}
            }
			else
			{
				UIPanel t_panel = this.GetComponent<UIPanel>();

				if(t_panel != null)
				{
					// The out-of-money popup takes this object's panel depth if it has a UIPanel,
					// or 100 otherwise.
					Singleton<GameManager>.Instance.OutOfMoneyPopup(t_panel.depth);
				}
				else
				{
					Singleton<GameManager>.Instance.OutOfMoneyPopup(100);
				}
				
				return;
			}
        }

		RefreshMineralLabel();
		
		RefreshPriceLabel();
	}

	public void RefreshMineralLabel() {
        int t_mineralUpgrade = Singleton<DataManager>.Instance.StartInfo.mineralUpgrade;
        // Only exactly 10 shows MAX.
        if (t_mineralUpgrade == 10)
        {
			upgradeLevelLabel.text = "MAX";
		}
		else {
			upgradeLevelLabel.text = "" + t_mineralUpgrade + " ▶ " + (t_mineralUpgrade+1);
		}
	}

	public void RefreshPriceLabel() {
		int price = 200;
		int price_value = price;

        int t_mineralUpgrade = Singleton<DataManager>.Instance.StartInfo.mineralUpgrade;
        if (t_mineralUpgrade == 10)
        {
			this.price.text = "MAX";
        }
        else
        {

            int growthRate = price / 5;

            for (int i = 1; i < t_mineralUpgrade; ++i)
                price_value += growthRate;


            this.price.text = "" + (price_value);
        }
        
    }
}
