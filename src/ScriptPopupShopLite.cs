/*
 * Drives a lite shop popup: it asks the server (through Net_ST.I) for the package list and
 * inventory, builds one row per package, and answers the replies in Event. Start registers a
 * Tapjoy listener and sends the package and inventory requests; the replies come back through
 * Event, which redraws the table or shows an error popup. Purchases go two ways: gem items through
 * a yes/no popup and Call_InvenBuy, and cash, PIN and ad rewards through G.Store, MolPay or G.Ads.
 * m_UI_STATE gates input: touches and closing are taken only in READY_TOUCH, and Close followed by
 * Closed tears the popup down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;
using LitJson;


public class ScriptPopupShopLite : MonoBehaviour , MonoBehaviour_Event
{
	public enum UI_STATE
	{
		CREATED = 0,
		READY_TOUCH,
		CLOSE_ANI,
		CLOSED,
	}
	
    /// <summary>
    /// CREATED until the shadow's fade-in ends, READY_TOUCH while input is allowed, CLOSE_ANI while
    /// the close tween plays, CLOSED just before the object is destroyed.
    /// </summary>
    public UI_STATE m_UI_STATE; // 

    public GameObject m_sprite_shadow; // 팝업창 그림자 오브젝트

    public GameObject m_shop_0_item_panel;
    public GameObject m_shop_0_item_table;
    public GameObject m_RowBase_item;
    public GameObject m_RowBase_event;

    public GameObject m_ShopDetail;
    public GameObject m_ShopDetail_Pakage;
    public GameObject m_Restore_button;

    public UILabel m_Label_Gem;


    /// <summary>
    /// Maps each row object to the JSON it was built from; the buy flow reads the "uid" field for
    /// m_Buy_Target from here.
    /// </summary>
    private Dictionary<GameObject, LitJson.JsonData> m_dic_Items = new Dictionary<GameObject, LitJson.JsonData>();
    /// <summary>
    /// Package rows made by SetLayout_pakage, keyed by row object, so ShopDetail_Pakage can find a
    /// clicked row's JSON and the next rebuild can destroy the old rows.
    /// </summary>
    private Dictionary<GameObject, LitJson.JsonData> m_dic_Package = new Dictionary<GameObject, LitJson.JsonData>();

	public UIPanel listPanel; 

    /// <summary>
    /// World position the bought item flies to after a purchase; Link_Label sets it.
    /// </summary>
    private Vector3 m_Fly_item_target;
    private GameObject m_Buy_Target = null;
    /// <summary>
    /// Set when rows or textures change; Update does the table relayout on its next frame instead
    /// of at once.
    /// </summary>
    private bool m_tableRepaint = false;

    public Dictionary<string, LitJson.JsonData> DIC_JSON_PAKAGE_DB;

    public Transform rowParent;
    public Transform itemListParent;


    // Use this for initialization
    void Start()
    {
		// Unregistered in OnDestroy and in Closed.
		G.EventSystem.RegisterListener<OnSpendTapjoyCurrency>( OnSpendTapjoyCurrency );
        m_UI_STATE = UI_STATE.CREATED; 
        // Starts empty so SetLayout_pakage finds an empty list if the package reply is not "ok".
        DIC_JSON_PAKAGE_DB = new Dictionary<string, LitJson.JsonData>();
        Net_ST.I.Call_PakageDB(this);

        LoadInven();
    }

    public void CallBack(string _type)
    {
        Debug.Log("CallBack: " + _type);
    
        switch (_type)
        {      
            case "ok_아이템구입":
                Net_ST.I.Call_InvenBuy(this, m_dic_Items[m_Buy_Target]["uid"] + ":1");
                break;
        }
    }



    void Update()
    {
		// Reposition comes first so the scroll view resets against the new row layout.
		if( m_tableRepaint)
		{
			m_tableRepaint = false;
			m_shop_0_item_table.GetComponent<UITable>().Reposition();
		
			m_shop_0_item_panel.GetComponent<UIScrollView>().ResetPosition();
		}

        switch (m_UI_STATE)
        {
            // Input opens only once the shadow's TweenAlpha has disabled itself, so the popup
            // can't be used or closed during its fade-in.
            case UI_STATE.CREATED:
                if (m_sprite_shadow.GetComponent<TweenAlpha>().isActiveAndEnabled == false)
                {
                    m_UI_STATE = UI_STATE.READY_TOUCH; // 팝업 입력 준비 
                }
                break;
            case UI_STATE.READY_TOUCH:
              
                break;
        }
        
        // The gem label is rewritten every frame, so any change to Net_ST.I.INVEN_GEM shows up
        // without an explicit refresh.
        m_Label_Gem.text = Net_ST.I.INVEN_GEM.ToString();

        ////////////////////////////////////////////////////////////////////////////////////////
        ///////////////////////////////////////////////////////////////////////////////////////
        //취소 버튼 백
        if (m_UI_STATE == UI_STATE.READY_TOUCH && STM.I.Is_PRESS_BACK(this))
        {
            Close();
        }
    }


    /// <summary>
    /// Each branch reads the first token of the reply as its status and, for every handled type,
    /// puts the popup back into READY_TOUCH.
    /// </summary>
    public void Event(MSG_TYPE _msg_type, MSG_paser _msg)
    {
        switch (_msg_type)
        {
            case MSG_TYPE.PAKAGE_DB:
                // Only an "ok" reply copies the price table; otherwise the previous list stays,
                // and the layout is rebuilt either way.
                if (_msg.NextToken() == "ok") DIC_JSON_PAKAGE_DB = new Dictionary<string, LitJson.JsonData>(Net_ST.I.DIC_JSON_PRICE_DB);
                SetLayout_pakage();
                m_UI_STATE = UI_STATE.READY_TOUCH;
                break;
            case MSG_TYPE.PAKAGE_BUY:
                m_UI_STATE = UI_STATE.READY_TOUCH;      
                break;

            case MSG_TYPE.INVEN_DB:
                if (_msg.NextToken() != "ok")
                {
                    // 알림
                    STM.I.PopupOk(this, this.transform, "인벤 정보 오류", "인벤토리 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_인벤실패");
                }

                m_UI_STATE = UI_STATE.READY_TOUCH;
                break;
            case MSG_TYPE.INVEN_NOW:
                if (_msg.NextToken() == "ok")
                {


                }
                else
                {
                    // 알림
                    STM.I.PopupOk(this, this.transform, "인벤 정보 오류", "인벤토리 정보 수신을 \r\n 실패했습니다.", "CallBack", "ok_인벤실패");
                }

                m_UI_STATE = UI_STATE.READY_TOUCH;
                break;


            case MSG_TYPE.INVEN_BUY:
                string _result = _msg.NextToken();

                switch (_result)
                {
                    case "ok":

                        // The flight starts at the clicked row and ends at the point given by
                        // Link_Label; the item's uid goes along as text.
                        STM.I.FlyItem(this, m_Buy_Target.transform.position, m_Fly_item_target, m_dic_Items[m_Buy_Target]["uid"].ToString());

                        break;
                    default:
                        // Any non-"ok" token is shown in the message as the failure reason.
                        STM.I.PopupOk(this, this.transform, "아이템 구입 실패", _result + "로 아이템 구입을 \r\n 실패했습니다.", "CallBack", "ok_구입실패");
                        break;
                }
                m_UI_STATE = UI_STATE.READY_TOUCH;

                break;
            default:
// 이상한 메세지 도착
                STM.I.Default_Event(this, this.transform, _msg_type, _msg);
                break;
        }
    }


    public void ToggleChange(GameObject _go)
    {
        if (_go.name == "Tab 2")
        {
            // Asks the server again only when there is no package list and the tab has just been
            // switched on.
            if (DIC_JSON_PAKAGE_DB == null)
            {
                if (_go.GetComponent<UIToggle>().value== true)
                {
                    DIC_JSON_PAKAGE_DB = new Dictionary<string, LitJson.JsonData>();
                    Net_ST.I.Call_PakageDB(this);

                }
            }
        }
    }


    private void LoadInven()
    {
        Net_ST.I.Call_InvenDB(this);
        Net_ST.I.Call_InvenNow(this);
    }

    public void SetLayout()
    {

    }

    /// <summary>
    /// Destroys every old package row, then makes one row from m_RowBase_event for each package
    /// that has a price and parents it to the item table.
    /// </summary>
    public void SetLayout_pakage()
    {
        m_tableRepaint = true;

        //기존의 아이템들 모두 정리
        foreach (var item in m_dic_Package.Keys)
        {
            item.SetActive(false);
            Destroy(item);
        }
        m_dic_Package.Clear();

        foreach (var package in DIC_JSON_PAKAGE_DB.Keys)
        {
            try
            {
                int _type = 0;
                int _price = 0;


                // Currency priority is gem, then gold, then heart; _type (1, 0, 2) picks the icon.
                // For example buy_gem 0 and buy_gold 300 give price 300 with type 0. A package
                // priced 0 in all three is skipped.
                if ((int)DIC_JSON_PAKAGE_DB[package]["buy_gem"] > 0)
                {
                    _price = (int)DIC_JSON_PAKAGE_DB[package]["buy_gem"];
                    _type = 1;
                }
                else if ((int)DIC_JSON_PAKAGE_DB[package]["buy_gold"] > 0)
                {
                    _price = (int)DIC_JSON_PAKAGE_DB[package]["buy_gold"];
                    _type = 0;
                }
                else if ((int)DIC_JSON_PAKAGE_DB[package]["buy_heart"] > 0)
                {
                    _price = (int)DIC_JSON_PAKAGE_DB[package]["buy_heart"];
                    _type = 2;
                }
                else
                {
                    continue;
                }



                GameObject row_package = GameObject.Instantiate(m_RowBase_event);
                row_package.transform.parent = m_shop_0_item_table.transform;
                row_package.transform.localScale = m_shop_0_item_table.transform.localScale;
                row_package.name = "Item_" + package;

                // The limit date is parsed with a bracketed hour and shown as month and day only.
                DateTime dateTime = DateTime.ParseExact((string)DIC_JSON_PAKAGE_DB[package]["date_limite"], "yyyy-MM-dd[HH]", CultureInfo.InvariantCulture);


                row_package.transform.FindChild("Sprite_정보백판").FindChild("Label_상품이름").GetComponent<UILabel>().text
                    = (string)DIC_JSON_PAKAGE_DB[package]["name"];
                row_package.transform.FindChild("Sprite_정보백판").FindChild("Label_마감날짜").GetComponent<UILabel>().text
                    = dateTime.ToString("MM월 dd일 ") + "까지\r\n한정 판매 !!";

                row_package.transform.FindChild("Sprite_할인률").FindChild("Label_퍼센트").GetComponent<UILabel>().text
                    = ((int)DIC_JSON_PAKAGE_DB[package]["cost_per"]).ToString() + "%";

                row_package.transform.FindChild("Sprite_정보백판").FindChild("Label_상품이름").GetComponent<UILabel>().text
                    = (string)DIC_JSON_PAKAGE_DB[package]["name"];

                row_package.transform.FindChild("Sprite_금액백판").FindChild("Sprite_아이콘").GetComponent<UISprite>().spriteName
                    = STM.I.Table_Text("item", 3, _type);

                row_package.transform.FindChild("Sprite_금액백판").FindChild("Label_금액").GetComponent<UILabel>().text
                    = _price.ToString();

                // The image loads asynchronously and may arrive after the row is shown.
                StartCoroutine(TextureLoad(row_package.GetComponent<UITexture>(), (string)DIC_JSON_PAKAGE_DB[package]["img_url"]));





                // Stored only after every label is filled, so a package that throws above never
                // gets an entry.
                m_dic_Package.Add(row_package, DIC_JSON_PAKAGE_DB[package]);



                row_package.SetActive(true);
            }
            catch (System.Exception e)
            {
                // A package with a missing field or a bad date is skipped; the others are still shown.
                Debug.LogError("SetLayout 에러:" + e.Message);
            }

        }




    }

    /// <summary>
    /// Stores the world position of the given object as the target for FlyItem.
    /// </summary>
    public void Link_Label(GameObject _target)
    {
        m_Fly_item_target = _target.transform.position;
    }

    /// <summary>
    /// Ignored unless READY_TOUCH. Remembers the clicked row so CallBack's "ok_아이템구입" branch and
    /// the INVEN_BUY reply know which item it was.
    /// </summary>
    public void ShopDetail(GameObject _obj)
    {

        if (m_UI_STATE != UI_STATE.READY_TOUCH)
        {
            return;
        }
        m_Buy_Target = _obj;
        STM.I.PopupYesNo(this, this.transform, "상품 구매", _obj.transform.FindChild("Sprite_정보백판").FindChild("Label_아이템이름").GetComponent<UILabel>().text + " 상품을\n구매 하시겠습니까?", "CallBack", "ok_아이템구입");
    }


    /// <summary>
    /// Does nothing unless the build's publisher type is Beltenexmolpay. It asks for a 100 "Star"
    /// PIN payment, and on success grants the returned VirtualCurrencyAmount through GameManager.
    /// </summary>
    public void Shop_Mol_PinPay()
    {
        if (G.BuildSettings.PublisherType != PublisherType.Beltenexmolpay)
            return;

        MolPayStoreManager storeManager = G.Store.GetMolPayStore();
        storeManager.BuyMolPinPay(100, "Star", (result) => {

            // 구입 성공하면 플레이어 캐릭터에게 (임시로, DataManager.Instance.Star) 보상
            if (result.IsSuccess)
            {
                Singleton<GameManager>.Instance.GetStar(result.VirtualCurrencyAmount, true);
            }

            // Shows the amount bought, or "실패" when the payment failed.
            STM.I.PopupOk(this, this.transform, "별 구매", (result.IsSuccess ?  result.VirtualCurrencyAmount.ToString() : "실패") , null, null);
        });
    }

    public void ShopDetail_Cash_Remove_AD()
    {
        G.Store.BuyItem("InAppProductNonConsumableTest", this.transform);
    }

    public void ShopDetail_Cash_Buy_Gem_0()
    {
        G.Store.BuyItem("InAppProductConsumableTest", this.transform, (result) =>
        {
            STM.I.PopupOk(this, transform, "별 구매", result.IsSuccess ? "성공" : "실패", null, null);
        });
    }

    /// <summary>
    /// Finds which child of itemListParent was clicked and maps its index to a store product and a
    /// gem amount.
    /// </summary>
    public void OnBuyStarClick(GameObject sender)
    {
        int itemIndex = -1;

        for (int i = 0; i < itemListParent.childCount; ++i)
        {
            GameObject item = itemListParent.GetChild(i).gameObject;
            if (item == sender)
            {
                itemIndex = i;
                break;
            }
        }

        string itemName = string.Empty;
        int amount = 0;
        // Index 0, 1, 2 buy 100, 550 and 1200 gems. A sender not found in the list leaves itemName
        // empty and amount 0.
        switch (itemIndex)
        {
            case 0:
                itemName = "sg_item_1100";
                amount = 100;
                break;
            case 1:
                itemName = "sg_item_5500";
                amount = 550;
                break;
            case 2:
                itemName = "sg_item_11000";
                amount = 1200;
                break;
        }

        G.Store.BuyItem(itemName, this.transform, (result) =>
        {
            if (result.IsSuccess)
            {
                // 구입 성공하면 플레이어 캐릭터에게 (임시로, DataManager.Instance.Star) 보상
                Net_ST.I.INVEN_GEM += amount;
                Debug.Log("별 구입완료- " + Net_ST.I.INVEN_GEM.ToString());
                StartCoroutine(DataManager.Instance.SaveGem(true));
                Debug.Log("별 세이브 완료- " + Net_ST.I.INVEN_GEM.ToString());


                GameObject _ok = STM.I.PopupOk(this, transform, "알림", STM.I.Trans("별") + " " + amount.ToString() , null, null);
                // Layer 5 is Unity's built-in UI layer.
                _ok.layer= 5;
            }
            else
            {
                GameObject _ok = STM.I.PopupOk(this, transform, "알림", "실패", null, null);
                _ok.layer = 5;
            }
        });
    }

    public void Cash_RESTORE()
    {
    }

    /// <summary>
    /// Opens the package detail popup as a child of this popup, passing the clicked row's JSON and
    /// the shared price table.
    /// </summary>
    public void ShopDetail_Pakage(GameObject _obj)
    {
        if (m_UI_STATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        if (Net_ST.I.DIC_JSON_PRICE_DB == null)
        {
            return;
        }
        GameObject _detail = GameObject.Instantiate(m_ShopDetail_Pakage); // 팝업창 생성
        _detail.SetActive(true);
        _detail.transform.parent = this.transform; // 계층적 이동
        _detail.transform.localScale = this.transform.localScale;

        _detail.GetComponent<ScriptPopupShopDetail>().InvenDetail_Init(this.gameObject, m_dic_Package[_obj], Net_ST.I.DIC_JSON_PRICE_DB);
    }



    #region image
    /// <summary>
    /// Wraps ImageLoad so callers outside the class can start it as a coroutine.
    /// </summary>
    public IEnumerator TextureLoad(UITexture target, string url)
    {
        yield return StartCoroutine(ImageLoad(target, url));
    }

   
    /// <summary>
    /// A null url does nothing. Textures are cached in Net_ST.I.eventImage by URL, so a repeated
    /// URL is assigned from the cache without a download.
    /// </summary>
    private IEnumerator ImageLoad(UITexture texture, string url)
    {
        if( url == null )
			yield break;

        if (Net_ST.I.eventImage.ContainsKey(url))
        {            
            texture.mainTexture = Net_ST.I.eventImage[url];
            m_tableRepaint = true;
            yield break;
        }

		using( WWW www = new WWW(url) )
		{
            while (!www.isDone)
            {
                yield return www;
            }

            // On a download error the texture is left unchanged and nothing is cached, so the next
            // call with that URL downloads again.
            if (www.error!=null)
	        {
		        yield break;
	        }
            else
            {
                texture.mainTexture = www.texture;
                m_tableRepaint = true;
                Net_ST.I.eventImage[url] = www.texture;
            }
		}

		yield return new WaitForEndOfFrame();
    }
    #endregion  



	/// <summary>
	/// On non-mobile platforms it grants the 15-gem reward at once, without an ad.
	/// </summary>
	public void Show_VideoAd()
	{
		if (Application.isMobilePlatform == false)
		{
			STM.I.PopupOk(this, transform, "광고 보상", "리워드 동영상 광고\r\n보상: ★15", null, null);
            Net_ST.I.Call_PrivateValAdd(this, "gem", 15);
            Net_ST.I.Call_InvenMoney(this);		
			return ;
		}

        GameObject _loading = STM.I.PopupLoading(this.transform);

		Debug.Log("OnRewardVideoAdButtonClicked");
		// Background music is turned off while the ad plays and the user's setting is put back in
		// the result callback, whether the ad succeeded or not.
		var bgmSetting = STD.I.OPTION_BGM;
		if (bgmSetting)
		{
			STD.I.OPTION_BGM = false;
		}
		StartCoroutine(G.Ads.RewardAd.ProcessShow((result) =>
		{
			STM.I.PopupOk(this, transform, "광고 보상", result.GetAdResultMessage(15), null, null);

			if(result.IsSuccess)
			{
               // Only a successful ad adds 15 gems; Call_InvenMoney is sent after the add request.
               Net_ST.I.Call_PrivateValAdd(this, "gem", 15);
                Net_ST.I.Call_InvenMoney(this);		
			}

			STD.I.OPTION_BGM = bgmSetting;
            Destroy( _loading);
		}, "동영상 광고 - 상점"));
	}

	public void Show_Tapjoy()
    {
        Debug.Log("탭조이 오퍼월 호출");
        StartCoroutine(G.TapjoyManager.ProcessShowPlacement(this.transform));
    }

    public void Show_Restore()
    {
        Cash_RESTORE();
    }


	/// <summary>
	/// Shows a loading popup under _parent for two seconds, then destroys it.
	/// </summary>
	public IEnumerator ProcessShowLoading(Transform _parent)
	{
		GameObject _loading = STM.I.PopupLoading(_parent);

		yield return new WaitForUnscaledSeconds(2f);

		Destroy(_loading);
	}


	/// <summary>
	/// Adds the Tapjoy balance from the event to gems and shows it in a popup.
	/// </summary>
	private void OnSpendTapjoyCurrency( OnSpendTapjoyCurrency e )
	{
        string _title = "탭조이 차감";
        string _text = string.Format("{0}Jewel", e.Balance);
        Net_ST.I.Call_PrivateValAdd(this, "gem", e.Balance);
        Net_ST.I.Call_InvenMoney(this);		

		Debug.Log(_title + " :: " + _text);
        STM.I.PopupOk(this, transform, _title, _text, null, null);
	}

	

    /// <summary>
    /// Ignored outside READY_TOUCH, so the close tween can't start twice.
    /// </summary>
    public void Close()
    {
        if (m_UI_STATE != UI_STATE.READY_TOUCH)
        {
            return;
        }

        m_UI_STATE = UI_STATE.CLOSE_ANI;
        // 에니매이션으로 사라지는 연출 실행
        this.GetComponent<UIPlayTween>().Play(true);

        Debug.Log("상점라이트 닫기 요청");
    }

    void OnDestroy()
    {
        G.EventSystem.UnregisterListenerAll( this );
    }

    /// <summary>
    /// Destroys the popup only once the shadow alpha is under 0.1; earlier calls do nothing.
    /// </summary>
    public void Closed()
    {
        if (m_sprite_shadow.GetComponent<UISprite>().alpha < 0.1f)
        {
			G.EventSystem.UnregisterListenerAll( this );
            m_UI_STATE = UI_STATE.CLOSED;
            Destroy(this.gameObject);
        }
    }  
}
