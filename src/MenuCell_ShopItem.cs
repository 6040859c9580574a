using UnityEngine;

using System;
using Protocol;
using Melsanor;

public class MenuCell_ShopItem : MonoBehaviour 
{
	public delegate void MenuCell_Shop_OnTouch(MsgShopItem m);
	MenuCell_Shop_OnTouch mDeleOnTouch = null;

	MsgShopItem mShopItem = null;

	UISprite mIcon = null;
	UISprite mBgImage = null;
	UILabel mTitleLabel;
	UILabel mDescLabel;
	UILabel mBtnTxt;
	UILabel mPriceTxt;
	UIButton mBtn;

	void Awake()
	{
		mBgImage = transform.Find("Bg").GetComponent<UISprite>();
		mIcon = transform.Find("Icon").GetComponent<UISprite>();
		mTitleLabel = transform.Find("Title").GetComponent<UILabel>();
		mDescLabel = transform.Find("Desc").GetComponent<UILabel>();
		mBtnTxt = transform.Find("Btn/Txt").GetComponent<UILabel>();
		mPriceTxt = transform.Find("Btn/Price").GetComponent<UILabel>();
		mBtn = transform.Find("Btn").GetComponent<UIButton>();

		this.SetBtnHandler( "Btn", "OnTouch" );

	}
	// Use this for initialization
	void Start () 
	{
		useGUILayout = false;
	}

	void Update()
	{
		if(mShopItem != null)
		{
			if(mShopItem.type == MsgShopItem.ShopItemType.ShopItem_VideoAd)
			{
				bool isActiveBtn = false;
				if(UserDataManager.instance.IsWaitingForVideoAdInterval())
				{
					isActiveBtn = false;
					mDescLabel.text = string.Format(StringTable.Get("str.desc.video.cooltime"), UserDataManager.instance.GetRemainingSecondToVideoAdReady());
				}
				else
				{
					if(VideoAdManager.instance.IsVideoAdReady())
					{
						isActiveBtn = true;
						mDescLabel.text = StringTable.Get(mShopItem.desc);
					}
					else
					{
						isActiveBtn = false;
						mDescLabel.text = StringTable.Get("str.desc.vide.no.more");
					}
				}
				mBtn.isEnabled = isActiveBtn;
			}
		}
	}
	
	public void SetData(MsgShopItem shopItem, MenuCell_Shop_OnTouch dele)
	{
		mDeleOnTouch = dele;
		mShopItem = shopItem;

		mTitleLabel.text = StringTable.Get(mShopItem.title);
		
		int index = GameDataManager.instance.shopItems.IndexOf(shopItem);
		mBgImage.color = (index % 2 == 0) ? new Color(170.0f/255.0f, 201.0f/255.0f, 207.0f/255.0f) : new Color(244.0f/255.0f, 218.0f/255.0f, 174.0f/255.0f);
		
		mIcon.spriteName = shopItem.icon;

		if(shopItem.price.type == PriceType.PRICE_DOLLAR)
		{
			string product_id_platform = string.Empty;
#if UNITY_ANDROID
			product_id_platform = shopItem.product_id_playstore;
#else
			product_id_platform = shopItem.product_id_appstore;
#endif
			SSUnityGameLib.SSUnityGameIAP.ProductInfo product_info = SSUnityGameLib.SSUnityGameIAP.Instance.GetProductInfo(product_id_platform);

			if(product_info != null)
			{
				mPriceTxt.text = product_info.readablePrice;
			}
			else
			{
				mPriceTxt.text = "Loading";
			}
			mPriceTxt.gameObject.SetActive(true);
			mBtnTxt.transform.localPosition = new Vector3(0, 13.8f, 0);
			mDescLabel.text = string.Format(StringTable.Get(mShopItem.desc), shopItem.amount);
		}
		else
		{
			mPriceTxt.gameObject.SetActive(false);
			mBtnTxt.transform.localPosition = new Vector3(0, 0, 0);
			mDescLabel.text = StringTable.Get( mShopItem.desc );
		}

		mBtnTxt.text = StringTable.Get(shopItem.button_text);
	}

	void OnTouch()
	{
		mDeleOnTouch(mShopItem);
	}
}
