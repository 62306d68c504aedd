// The host's builders: the popup prefabs under Prefabs/Ui_Popup/ (what the editor's prefab files
// would hold). A popup is a UIPanel root with its script and a UIPlayTween (group 1, onFinished ->
// Closed), and a shadow sprite with TweenAlpha group 0 (opens, 0->1) and group 1 (closes, 1->0).
using UnityEngine;

public static class PopupPrefabs
{
	const string Path = "Prefabs/Ui_Popup/";

	public static void Register()
	{
		Resources.RegisterPrefab(Path + "PopupOk", () => Ok<ScriptPopupOk>("PopupOk"));
		Resources.RegisterPrefab(Path + "PopupYesNo", () => Ok<ScriptPopupYesNo>("PopupYesNo"));
		Resources.RegisterPrefab(Path + "PopupLoading", () => Loading());
		Resources.RegisterPrefab(Path + "PopupEyecatch", () => Eyecatch());
		Resources.RegisterPrefab(Path + "PopupToast", () => Toast());
		Resources.RegisterPrefab(Path + "FlyItem", () => FlyItem());
		Resources.RegisterPrefab(Path + "PopupPolicy", () => Policy());
		Resources.RegisterPrefab(Path + "PopupShopLite", () => ShopLite());
	}

	static GameObject Obj(string name, GameObject parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	static UILabel Label(string name, GameObject parent, string text)
	{
		UILabel label = Obj(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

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
	static T Popup<T>(string name, GameObject parent, out GameObject shadow) where T : MonoBehaviour
	{
		GameObject root = Obj(name, parent);
		root.AddComponent<UIPanel>();
		T script = root.AddComponent<T>();
		shadow = Obj("Sprite_shadow", root);
		shadow.AddComponent<UISprite>().alpha = 0f;
		Fade(shadow, 0f, 1f, 0, true);
		Fade(shadow, 1f, 0f, 1, false);
		UIPlayTween close = root.AddComponent<UIPlayTween>();
		close.tweenTarget = shadow;
		close.tweenGroup = 1;
		EventDelegate.Add(close.onFinished, new EventDelegate(script, "Closed"));
		return script;
	}

	static T Base<T>(string name, GameObject parent = null) where T : ScriptPopupBase
	{
		GameObject shadow;
		T script = Popup<T>(name, parent, out shadow);
		script.m_sprite_shadow = shadow;
		return script;
	}

	static GameObject Ok<T>(string name) where T : ScriptPopupOk
	{
		T ok = Base<T>(name);
		ok.m_titleLabel = Label("Label_title", ok.gameObject, "");
		ok.m_textLabel = Label("Label_text", ok.gameObject, "");
		return ok.gameObject;
	}

	static GameObject Loading()
	{
		GameObject root = Obj("PopupLoading", null);
		root.AddComponent<UIPanel>();
		root.AddComponent<ScriptPopupLoading>();
		Label("Label_text", root, "Loading...");
		return root;
	}

	static GameObject Eyecatch()
	{
		GameObject root = Obj("PopupEyecatch", null);
		root.AddComponent<UIPanel>();
		ScriptPopupEyecatch eye = root.AddComponent<ScriptPopupEyecatch>();
		GameObject cover = Obj("Sprite_cover", root);
		cover.AddComponent<UISprite>().alpha = 0f;
		eye.m_fade = Fade(cover, 0f, 1f, 0, true);
		return root;
	}

	static GameObject Toast()
	{
		GameObject root = Obj("PopupToast", null);
		root.AddComponent<UIPanel>();
		root.AddComponent<ScriptPopupToast>().m_textLabel = Label("Label_text", root, "");
		return root;
	}

	static GameObject FlyItem()
	{
		GameObject root = Obj("FlyItem", null);
		root.AddComponent<UISprite>();
		root.AddComponent<ScriptFlyItem>();
		return root;
	}

	static GameObject Policy()
	{
		ScriptPopupPolicy policy = Base<ScriptPopupPolicy>("PopupPolicy");
		Label("Label_title", policy.gameObject, "이용약관 동의");
		Label("Label_text", policy.gameObject, "서비스 이용약관과 개인정보 처리방침에 동의하시겠습니까?");
		return policy.gameObject;
	}

	static GameObject ShopLite()
	{
		GameObject shadow;
		ScriptPopupShopLite shop = Popup<ScriptPopupShopLite>("PopupShopLite", null, out shadow);
		GameObject root = shop.gameObject;
		shop.m_sprite_shadow = shadow;
		shop.m_Label_Gem = Label("Label_Gem", root, "0");

		GameObject list = Obj("Scroll View", root);
		shop.listPanel = list.AddComponent<UIPanel>();
		list.AddComponent<UIScrollView>();
		shop.m_shop_0_item_panel = list;
		shop.m_shop_0_item_table = Obj("Table", list);
		shop.m_shop_0_item_table.AddComponent<UITable>();

		// The package row that SetLayout_pakage copies into the table.
		GameObject row = Obj("RowBase_event", root, false);
		row.AddComponent<UITexture>().height = 140;
		GameObject info = Obj("Sprite_정보백판", row);
		info.AddComponent<UISprite>();
		Label("Label_상품이름", info, "");
		Label("Label_마감날짜", info, "");
		GameObject sale = Obj("Sprite_할인률", row);
		sale.AddComponent<UISprite>();
		Label("Label_퍼센트", sale, "");
		GameObject price = Obj("Sprite_금액백판", row);
		price.AddComponent<UISprite>();
		Obj("Sprite_아이콘", price).AddComponent<UISprite>();
		Label("Label_금액", price, "");
		shop.m_RowBase_event = row;

		// The package detail popup that ShopDetail_Pakage copies.
		ScriptPopupShopDetail detail = Base<ScriptPopupShopDetail>("PopupShopDetail", root);
		detail.m_nameLabel = Label("Label_이름", detail.gameObject, "");
		detail.m_priceLabel = Label("Label_금액", detail.gameObject, "");
		detail.gameObject.SetActive(false);
		shop.m_ShopDetail_Pakage = detail.gameObject;

		// The three star packs of OnBuyStarClick.
		GameObject items = Obj("ItemList", root);
		for (int i = 0; i < 3; ++i)
			Obj("Item_" + i, items).AddComponent<UISprite>();
		shop.itemListParent = items.transform;
		return root;
	}
}
