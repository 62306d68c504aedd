// The host's builders: the popup prefabs under Prefabs/Ui_Popup/ (what the editor's prefab files
// would hold). A popup is a UIPanel root with its script and a UIPlayTween (group 1, onFinished ->
// Closed), and a shadow sprite with TweenAlpha group 0 (opens, 0->1) and group 1 (closes, 1->0).
using UnityEngine;

public static class PopupPrefabs
{
	/// <summary>
	/// CiScene loads PopupPolicy with this same prefix, so changing it breaks that load too.
	/// </summary>
	const string Path = "Prefabs/Ui_Popup/";

	public static void Register()
	{
		// PopupYesNo reuses the Ok builder; the T : ScriptPopupOk constraint means
		// ScriptPopupYesNo has to derive from ScriptPopupOk.
		Resources.RegisterPrefab(Path + "PopupOk", () => Ok<ScriptPopupOk>("PopupOk"));
		Resources.RegisterPrefab(Path + "PopupYesNo", () => Ok<ScriptPopupYesNo>("PopupYesNo"));
		// Loading, Eyecatch, Toast and FlyItem skip Popup, so they get no shadow, no fades and no
		// close tween.
		Resources.RegisterPrefab(Path + "PopupLoading", () => Loading());
		Resources.RegisterPrefab(Path + "PopupEyecatch", () => Eyecatch());
		Resources.RegisterPrefab(Path + "PopupToast", () => Toast());
		Resources.RegisterPrefab(Path + "FlyItem", () => FlyItem());
		Resources.RegisterPrefab(Path + "PopupPolicy", () => Policy());
		Resources.RegisterPrefab(Path + "PopupShopLite", () => ShopLite());
	}

	/// <summary>
	/// Every fade lasts 0.2 s; the open fade is enabled and starts by itself, the close fade waits
	/// until the close tween plays it.
	/// </summary>
	static TweenAlpha Fade(GameObject go, float from, float to, int group, bool enabled)
	{
		TweenAlpha t = go.AddComponent<TweenAlpha>();
		t.from = from;
		t.to = to;
		t.duration = 0.2f;
		t.tweenGroup = group;
		t.enabled = enabled;
		return t;
	}

	// The popup root with script T; shadow = the shadow object.
	public static T Popup<T>(string name, Transform parent, out GameObject shadow) where T : MonoBehaviour
	{
		GameObject root = Make.Obj(name, parent);
		root.AddComponent<UIPanel>();
		T script = root.AddComponent<T>();
		shadow = Make.Obj("Sprite_shadow", root.transform);
		// Alpha 0 matches the open fade's starting value.
		shadow.AddComponent<UISprite>().alpha = 0f;
		Fade(shadow, 0f, 1f, 0, true);
		Fade(shadow, 1f, 0f, 1, false);
		// Group 1 limits the close to the 1-to-0 fade; the open fade is group 0 and is left alone.
		// When it finishes, EventDelegate calls a method named "Closed" on the script, found by
		// name rather than checked by the compiler.
		UIPlayTween close = root.AddComponent<UIPlayTween>();
		close.tweenTarget = shadow;
		close.tweenGroup = 1;
		EventDelegate.Add(close.onFinished, new EventDelegate(script, "Closed"));
		return script;
	}

	/// <summary>
	/// On top of Popup, this hands the shadow to m_sprite_shadow; a null parent leaves the popup at
	/// the top level.
	/// </summary>
	static T Base<T>(string name, Transform parent = null) where T : ScriptPopupBase
	{
		GameObject shadow;
		T script = Popup<T>(name, parent, out shadow);
		script.m_sprite_shadow = shadow;
		return script;
	}

	static GameObject Ok<T>(string name) where T : ScriptPopupOk
	{
		T ok = Base<T>(name);
		// Title and text start empty; the script fills them through these fields.
		ok.m_titleLabel = Make.Label("Label_title", ok.transform, "");
		ok.m_textLabel = Make.Label("Label_text", ok.transform, "");
		return ok.gameObject;
	}

	static GameObject Loading()
	{
		GameObject root = Make.Obj("PopupLoading");
		root.AddComponent<UIPanel>();
		root.AddComponent<ScriptPopupLoading>();
		// Its text is fixed at "Loading...", and no field keeps the label.
		Make.Label("Label_text", root.transform, "Loading...");
		return root;
	}

	static GameObject Eyecatch()
	{
		GameObject root = Make.Obj("PopupEyecatch");
		root.AddComponent<UIPanel>();
		ScriptPopupEyecatch eye = root.AddComponent<ScriptPopupEyecatch>();
		GameObject cover = Make.Obj("Sprite_cover", root.transform);
		cover.AddComponent<UISprite>().alpha = 0f;
		// The cover only fades in, 0 to 1, and the script keeps that tween in m_fade.
		eye.m_fade = Fade(cover, 0f, 1f, 0, true);
		return root;
	}

	static GameObject Toast()
	{
		GameObject root = Make.Obj("PopupToast");
		root.AddComponent<UIPanel>();
		root.AddComponent<ScriptPopupToast>().m_textLabel = Make.Label("Label_text", root.transform, "");
		return root;
	}

	static GameObject FlyItem()
	{
		GameObject root = Make.Obj("FlyItem");
		root.AddComponent<UISprite>();
		root.AddComponent<ScriptFlyItem>();
		return root;
	}

	static GameObject Policy()
	{
		// The policy labels get their final text here and are not stored on the script, unlike the
		// Ok popup's labels.
		ScriptPopupPolicy policy = Base<ScriptPopupPolicy>("PopupPolicy");
		Make.Label("Label_title", policy.transform, "이용약관 동의");
		Make.Label("Label_text", policy.transform, "서비스 이용약관과 개인정보 처리방침에 동의하시겠습니까?");
		return policy.gameObject;
	}

	static GameObject ShopLite()
	{
		GameObject shadow;
		// Popup, not Base, is used here; m_sprite_shadow is then set by hand two lines down.
		ScriptPopupShopLite shop = Popup<ScriptPopupShopLite>("PopupShopLite", null, out shadow);
		GameObject root = shop.gameObject;
		shop.m_sprite_shadow = shadow;
		shop.m_Label_Gem = Make.Label("Label_Gem", root.transform, "0");

		GameObject list = Make.Obj("Scroll View", root.transform);
		// The list gets its own UIPanel under the popup root's panel, kept in listPanel.
		shop.listPanel = list.AddComponent<UIPanel>();
		list.AddComponent<UIScrollView>();
		shop.m_shop_0_item_panel = list;
		shop.m_shop_0_item_table = Make.Obj("Table", list.transform);
		shop.m_shop_0_item_table.AddComponent<UITable>();

		// The package row that SetLayout_pakage copies into the table.
		GameObject row = Make.Obj("RowBase_event", root.transform, active: false);
		// The row texture is 140 high.
		row.AddComponent<UITexture>().height = 140;
		GameObject info = Make.Obj("Sprite_정보백판", row.transform);
		info.AddComponent<UISprite>();
		Make.Label("Label_상품이름", info.transform, "");
		Make.Label("Label_마감날짜", info.transform, "");
		GameObject sale = Make.Obj("Sprite_할인률", row.transform);
		sale.AddComponent<UISprite>();
		Make.Label("Label_퍼센트", sale.transform, "");
		GameObject price = Make.Obj("Sprite_금액백판", row.transform);
		price.AddComponent<UISprite>();
		Make.Obj("Sprite_아이콘", price.transform).AddComponent<UISprite>();
		Make.Label("Label_금액", price.transform, "");
		shop.m_RowBase_event = row;

		// The package detail popup that ShopDetail_Pakage copies.
		ScriptPopupShopDetail detail = Base<ScriptPopupShopDetail>("PopupShopDetail", root.transform);
		detail.m_nameLabel = Make.Label("Label_이름", detail.transform, "");
		detail.m_priceLabel = Make.Label("Label_금액", detail.transform, "");
		// The detail template is made inactive, so only its copies show.
		detail.gameObject.SetActive(false);
		shop.m_ShopDetail_Pakage = detail.gameObject;

		// The three star packs of OnBuyStarClick.
		GameObject items = Make.Obj("ItemList", root.transform);
		// The three packs are named Item_0 to Item_2 in order under itemListParent.
		for (int i = 0; i < 3; ++i)
			Make.Obj("Item_" + i, items.transform).AddComponent<UISprite>();
		shop.itemListParent = items.transform;
		return root;
	}
}
