/*
 * Drives the main-scene upgrade, shop and missile-button flows. Some tests run online against a
 * GameServer started by Host; others run offline without one. Online boots a scene, starts the
 * server and connects a signed-in account. It keeps the server in a field so that Dispose stops it
 * after each test. The account's dictionary is what the server has saved, and it is read through
 * Saved. Top returns the last component of a type under the popup parent, which the tests use as
 * the newest popup. Gem balances are checked in Net_ST.I.INVEN_GEM and, through Kit.Until, in the
 * server's saved values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class ShopTests : IDisposable
{
	GameServer server;

	/// <summary>
	/// xUnit calls Dispose after every test, so a server from Online doesn't outlive its test;
	/// offline tests leave server null.
	/// </summary>
	public void Dispose() { if (server != null) server.Stop(); }

	// The scene with a signed-in account on a fresh server; returns that account.
	Dictionary<string, string> Online(string scene)
	{
		Kit.Boot(scene);
		server = Host.StartServer();
		Kit.Connect(true);
		// Single throws unless the fresh server holds exactly one account.
		return server.Accounts.Values.Single();
	}

	static ScriptPopupShopLite Shop()
	{
		// Instantiates the lite shop prefab straight under the popup parent, without going through
		// the out-of-money flow.
		GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Ui_Popup/PopupShopLite"), GameManager.Instance.PopupParent());
		return go.GetComponent<ScriptPopupShopLite>();
	}

	static string Saved(Dictionary<string, string> acc, string key)
	{
		// A missing key reads as null, so Until conditions stay false until the server has saved
		// that key.
		return acc.TryGetValue(key, out string v) ? v : null;
	}

	static T Top<T>() where T : Component
	{
		return GameManager.Instance.PopupParent().GetComponentsInChildren<T>().Last();
	}

	[Fact]
	public void UpgradeWithEnoughGemsAndOutOfMoneyIntoTheShop()
	{
		var acc = Online("MainScene");
		MineralUpgrader m = UnityEngine.Object.FindObjectOfType<MineralUpgrader>();
		DataManager.Instance.StartInfo.mineralUpgrade = 4;
		Net_ST.I.INVEN_GEM = 400;
		Host.Frames(1);
		// At level 4 with 400 gems, the price is 320; the Yes below leaves 400 - 320 = 80, and the
		// next step costs 360.
		Assert.Equal("4 ▶ 5 320", m.upgradeLevelLabel.text + " " + m.price.text);
		m.AskUpgrade();
		ScriptPopupYesNo ask = Top<ScriptPopupYesNo>();
		Assert.Equal("Get Score\r\n4 ▶ 5", ask.m_textLabel.text);
		Kit.Ready(ask);
		ask.Button_Yes();
		Assert.Equal(5, DataManager.Instance.StartInfo.mineralUpgrade);
		Assert.Equal(80, Net_ST.I.INVEN_GEM);
		Assert.Equal("5 ▶ 6 360", m.upgradeLevelLabel.text + " " + m.price.text);
		// Reaching level 5 reports the level-5 and then the level-1 upgrade achievement.
		Assert.Equal(new[] { "achievement_upgrade_5_ore", "achievement_upgrade_1_ore" }, G.Platform.Game.Achievements);
		Kit.Until(() => ask == null && Saved(acc, "mineral_level") == "5" && Saved(acc, "gem") == "80");

		// At 80 gems against a price of 360, nothing is spent and an out-of-money yes/no opens at
		// depth 102. Its Yes opens the shop one depth above, at 103, with the shop's list panel at
		// 105.
		m.Upgrade("");
		Assert.Equal(5, DataManager.Instance.StartInfo.mineralUpgrade);
		Assert.Equal(80, Net_ST.I.INVEN_GEM);
		ScriptPopupYesNo broke = Top<ScriptPopupYesNo>();
		Assert.Equal("별 부족", broke.m_titleLabel.text);
		Assert.Equal(102, broke.GetComponent<UIPanel>().depth);
		Kit.Ready(broke);
		broke.Button_Yes();
		ScriptPopupShopLite shop = Top<ScriptPopupShopLite>();
		Assert.Equal(103, shop.GetComponent<UIPanel>().depth);
		Assert.Equal(105, shop.listPanel.depth);
		// The shop's gem label catches up with the balance over later frames.
		Kit.Until(() => shop.m_Label_Gem.text == "80");
	}

	[Fact]
	public void MaxLevelAndOfflineOutOfMoney()
	{
		Kit.Boot("MainScene");
		Host.Frames(1);
		MineralUpgrader m = UnityEngine.Object.FindObjectOfType<MineralUpgrader>();
		// At level 10, both labels read MAX, and neither asking nor upgrading spends gems or
		// raises an OK popup.
		DataManager.Instance.StartInfo.mineralUpgrade = 10;
		Net_ST.I.INVEN_GEM = 1000;
		Host.Frames(1);
		Assert.Equal("MAX MAX", m.upgradeLevelLabel.text + " " + m.price.text);
		m.AskUpgrade();
		m.Upgrade("");
		Assert.Equal(1000, Net_ST.I.INVEN_GEM);
		Assert.Empty(GameManager.Instance.PopupParent().GetComponentsInChildren<ScriptPopupOk>());

		// Offline, OutOfMoneyPopup returns null yet still leaves a plain OK popup, here at depth
		// 12.
		Assert.Null(GameManager.Instance.OutOfMoneyPopup(10));
		ScriptPopupOk ok = Top<ScriptPopupOk>();
		Assert.False(ok is ScriptPopupYesNo);
		Assert.Equal(12, ok.GetComponent<UIPanel>().depth);
		Kit.NoErrors();
	}

	[Fact]
	public void StarPurchasesUnpaidAndPaid()
	{
		var acc = Online("MainScene");
		ScriptPopupShopLite shop = Shop();
		// Row 1 is bought without a purchase set to succeed, so a failure OK popup appears and
		// gems stay at 0.
		shop.OnBuyStarClick(shop.itemListParent.GetChild(1).gameObject);
		Assert.Equal("실패", shop.GetComponentInChildren<ScriptPopupOk>().m_textLabel.text);
		Assert.Equal(0, Net_ST.I.INVEN_GEM);

		// The store records the failed attempt as well, so both product ids appear in order; only
		// the paid one adds 1200 gems.
		G.Store.SetNextPurchaseSucceeds();
		shop.OnBuyStarClick(shop.itemListParent.GetChild(2).gameObject);
		Assert.Equal(new[] { "sg_item_5500", "sg_item_11000" }, G.Store.Purchases);
		Assert.Equal(1200, Net_ST.I.INVEN_GEM);
		Assert.Equal("별 1200", shop.GetComponentsInChildren<ScriptPopupOk>().Last().m_textLabel.text);
		Kit.Until(() => Saved(acc, "gem") == "1200" && shop.m_Label_Gem.text == "1200");
	}

	[Fact]
	public void VideoAdOffMobileAddsFifteenGemsThroughTheServer()
	{
		var acc = Online("MainScene");
		ScriptPopupShopLite shop = Shop();
		// Off mobile, the video ad grants 15 gems at once through the server and shows a reward OK
		// popup.
		shop.Show_VideoAd();
		Kit.Until(() => Net_ST.I.INVEN_GEM == 15 && shop.m_Label_Gem.text == "15");
		Assert.Equal("15", Saved(acc, "gem"));
		Assert.Equal("광고 보상", shop.GetComponentInChildren<ScriptPopupOk>().m_titleLabel.text);

		// On Android, the ad fails to load: the loading popup closes, the balance stays at 15, an
		// OK popup reports the failure, and background music is still on.
		Application.platform = RuntimePlatform.Android;
		shop.Show_VideoAd();
		Kit.Until(() => shop.GetComponentInChildren<ScriptPopupLoading>() == null);
		Host.Frames(30);
		Assert.Equal(15, Net_ST.I.INVEN_GEM);
		Assert.Equal("광고를 불러오지 못했습니다.", shop.GetComponentsInChildren<ScriptPopupOk>().Last().m_textLabel.text);
		Assert.True(STD.I.OPTION_BGM);
		Kit.NoErrors();
	}

	[Fact]
	public void PackageRowsFromTheServerAndTheirDetail()
	{
		Online("MainScene");
		Texture2D img = new Texture2D(1, 1);
		Net_ST.I.eventImage["img"] = img;
		// Two packages are served, but only one textured row, for "a", appears in the list.
		server.PublicValues["pakage_db"] =
			"{\"a\":{\"name\":\"Gems\",\"buy_gem\":30,\"buy_gold\":0,\"buy_heart\":0,\"date_limite\":\"2026-12-25[10]\",\"cost_per\":20,\"img_url\":\"img\"}," +
			"\"c\":{\"name\":\"Free\",\"buy_gem\":0,\"buy_gold\":0,\"buy_heart\":0,\"date_limite\":\"2026-01-05[00]\",\"cost_per\":0,\"img_url\":\"img\"}}";
		// The out-of-money Yes is the path into the shop here, and the package rows load after the
		// shop opens.
		ScriptPopupYesNo ask = GameManager.Instance.OutOfMoneyPopup(1).GetComponent<ScriptPopupYesNo>();
		Kit.Ready(ask);
		ask.Button_Yes();
		ScriptPopupShopLite shop = Top<ScriptPopupShopLite>();
		Kit.Until(() => shop.m_shop_0_item_table.GetComponentsInChildren<UITexture>().Length > 0);
		Transform row = shop.m_shop_0_item_table.GetComponentsInChildren<UITexture>().Single().transform;
		// Reads a label two levels down the row, using the child names from the prefab.
		Func<string, string, string> text = (a, b) => row.FindChild(a).FindChild(b).GetComponent<UILabel>().text;
		Assert.Equal("Item_a Gems 20% 30", string.Join(" ", row.name, text("Sprite_정보백판", "Label_상품이름"), text("Sprite_할인률", "Label_퍼센트"), text("Sprite_금액백판", "Label_금액")));
		Assert.Equal("12월 25일 까지\r\n한정 판매 !!", text("Sprite_정보백판", "Label_마감날짜"));
		// A package priced in gems shows the gem icon, and its texture is the image registered
		// under its img_url key.
		Assert.Equal("icon_gem", row.FindChild("Sprite_금액백판").FindChild("Sprite_아이콘").GetComponent<UISprite>().spriteName);
		Assert.Same(img, row.GetComponent<UITexture>().mainTexture);

		Kit.Until(() => shop.m_UI_STATE == ScriptPopupShopLite.UI_STATE.READY_TOUCH);
		// The detail view is opened only after the shop is ready; it shows the package name and
		// its gem price.
		shop.ShopDetail_Pakage(row.gameObject);
		ScriptPopupShopDetail detail = shop.GetComponentsInChildren<ScriptPopupShopDetail>().Single();
		Assert.Equal("Gems 30", detail.m_nameLabel.text + " " + detail.m_priceLabel.text);
		Kit.NoErrors();
	}

	[Fact]
	public void MissileButtonPriceStepsCooldownAndRefusal()
	{
		Kit.Boot("game_scene");
		MissileFirebutton b = UnityEngine.Object.FindObjectOfType<MissileFirebutton>();
		GameManager gm = GameManager.Instance;
		Net_ST.I.INVEN_GEM = 300;
		// Firing before the run has started is refused, and the balance stays at 300.
		b.Fire();
		Assert.Equal(300, Net_ST.I.INVEN_GEM);
		Kit.Until(() => gm.GameStarted);
		Func<int> missiles = () => UnityEngine.Object.FindObjectsOfType<MissileScript>().Length;

		// The first shot costs 50. A second shot at once is refused during the cooldown, and the
		// labels show the next price, 60, and 29 seconds left. At 15 of 30 seconds the fill is one
		// half.
		b.Fire();
		Assert.Equal(250, Net_ST.I.INVEN_GEM);
		Assert.Equal(1, missiles());
		b.Fire();
		Host.Frames(1);
		Assert.Equal(250, Net_ST.I.INVEN_GEM);
		Assert.Equal("60", b.lblPrice.text);
		Assert.Equal("29", b.lblCooltime.text);
		Assert.True(b.cooltimeSprite.fillAmount > 0.99f);
		gm.missileTimeElapsed = 15;
		Host.Frames(1);
		Assert.Equal(0.5f, b.cooltimeSprite.fillAmount, 2);

		// With the cooldown over, the shot costs 60 (250 to 190), so prices run 50, 60, 72. At 71
		// gems against 72, the next shot is refused and the missile count stays 2.
		gm.missileTimeElapsed = 30;
		b.Fire();
		Assert.Equal(190, Net_ST.I.INVEN_GEM);
		gm.missileTimeElapsed = 30;
		Net_ST.I.INVEN_GEM = 71;
		Host.Frames(1);
		Assert.Equal("72", b.lblPrice.text);
		Assert.Equal("", b.lblCooltime.text);
		Assert.Equal(1f, b.cooltimeSprite.fillAmount);
		b.Fire();
		Assert.Equal(71, Net_ST.I.INVEN_GEM);
		Assert.Equal(2, missiles());
		Kit.NoErrors();
	}
}
