/*
 * Shows one resource icon with the player's count of it, and reports the resource to a callback
 * when the icon is clicked. SetData stores the resource and the callback, applies the current
 * count, and sets the icon for all button states. UpdateCount can be called alone later to refresh
 * the count without rebinding. The Resource property lets the owner find the cell for a given
 * resource.
 */
using UnityEngine;

public class MenuCell_Resource : MonoBehaviour {

    public delegate void MenuCell_Resource_OnTouch(Protocol.MsgResource m);
    MenuCell_Resource_OnTouch mDeleOnTouch;

    Protocol.MsgResource mResource;
    public Protocol.MsgResource Resource
    {
        get { return mResource; }
    }

    UIButton mButton;
    UILabel mCountLabel;

    void Awake()
    {
        mButton         = transform.Find("Icon").GetComponent<UIButton>();
        mCountLabel     = transform.Find("Count").GetComponent<UILabel>();
    }

    void Start () {
        // Clicks are wired in Start, after Awake has cached the widgets.
        this.SetBtnHandler("Icon", "OnClick");
    }
	
	void Update () {
	}

    public void SetData( Protocol.MsgResource resource, MenuCell_Resource_OnTouch dele )
    {
        mResource = resource;
        mDeleOnTouch = dele;

        UpdateCount( Melsanor.UserDataManager.instance.GetResourceCount( resource ) );

        mButton.normalSprite   = resource.icon;
        mButton.hoverSprite    = resource.icon;
        mButton.pressedSprite  = resource.icon;
        mButton.disabledSprite = resource.icon;
    }

    /// <summary>
    /// A count of 0 disables the button, dims it to 0.4 alpha in every state and hides the label. A
    /// count of 3 enables it at full alpha and shows "3". A count equal to the maximum is drawn in
    /// red; any other count is drawn in black.
    /// </summary>
    public void UpdateCount( int count )
    {
        mCountLabel.text = count.ToString();
        mButton.isEnabled = ( count > 0 );
        mButton.GetComponent<UISprite>().alpha = ( count > 0 ) ? 1.0f : 0.4f;
        mButton.defaultColor    = new Color(1f, 1f, 1f, (count > 0) ? 1.0f : 0.4f );
        mButton.pressed         = new Color(1f, 1f, 1f, (count > 0) ? 1.0f : 0.4f );
        mButton.hover           = new Color(1f, 1f, 1f, (count > 0) ? 1.0f : 0.4f );
        mButton.disabledColor   = new Color(1f, 1f, 1f, (count > 0) ? 1.0f : 0.4f );
        mCountLabel.gameObject.SetActive( (count > 0) );
        mCountLabel.color       = ( count == Constants.MaxResourceCount ) ? new Color(1f, 0f, 0f) : new Color(0, 0, 0);
    }

    void OnClick()
    {
        // Does nothing until SetData has supplied a callback.
        if( mDeleOnTouch != null )
        {
            mDeleOnTouch( mResource );
        }
    }
}
