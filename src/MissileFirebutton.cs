/*
 * Runs a missile button. Each frame it advances the GameManager missile timer and shows the
 * current price; once gems cover the price during play, it also shows the remaining cooldown as a
 * label and a draining fill. Fire launches a missile only when play is on, the 30 second cooldown
 * is over and the gem spend succeeds, then resets the timer and raises the price.
 */
using UnityEngine;

public class MissileFirebutton : MonoBehaviour {

    public UILabel lblPrice;
    public UILabel lblCooltime;
    public UISprite cooltimeSprite;

    int times = 0;
    int price = 50;
    int cooltime = 30;

	// Use this for initialization
	void Start () {
        price = 50;
        lblPrice.text = "50";
	}
	
	// Update is called once per frame
	void Update () {
        GameManager.Instance.missileTimeElapsed += Time.deltaTime;

        lblPrice.text = price.ToString();

        if (Net_ST.I.INVEN_GEM < price || GameManager.Instance.GameStarted == false)
        {
            lblCooltime.gameObject.SetActive(true);
            cooltimeSprite.fillAmount = 1f;
            lblCooltime.text = string.Empty;
        }
        else
        {
            // With 12 seconds elapsed, the label reads 18 and the fill is 1 - 12/30 = 0.6; the
            // label hides once no time remains.
            lblCooltime.gameObject.SetActive(cooltime - GameManager.Instance.missileTimeElapsed > 0f);
            lblCooltime.text = ((int)(cooltime - GameManager.Instance.missileTimeElapsed)).ToString();

            cooltimeSprite.fillAmount = 1f - GameManager.Instance.missileTimeElapsed / cooltime;
        }
    }

    public void Fire()
    {
        if(GameManager.Instance.GameStarted == false || GameManager.Instance.playerControl.destructionStarted == true)
            return;

        if(cooltime > GameManager.Instance.missileTimeElapsed)
        {
            return;
        }

        if(DataManager.Instance.SpendGem(price) == false)
        {
            return;
        }

        GameManager.Instance.playerControl.StopVibratePattern();
        
        GameManager.Instance.missileTimeElapsed = 0f;

        StartCoroutine(Singleton<DataManager>.Instance.SaveGem());
        
        GameManager.Instance.playerControl.ShootMissile();

        times++;

        price = 50;
        // The price is rebuilt from 50, adding 20% per purchase and truncating each step: 60 after
        // one purchase, 72 after two, 86 after three.
        for(int i = 0; i < times; ++i)
        {
            price += (int)(price * 0.2);
        }
    }
}
