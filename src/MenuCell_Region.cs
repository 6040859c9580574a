/*
 * Shows one region filter button: either a single region or an "all" entry. The button is enabled
 * only for regions the player has an entry for, and a click passes the region and the all flag to
 * a callback. SetData stores its inputs and calls CheckEnabled, which resets the colors to the
 * unselected look. SetSelected must therefore be applied after SetData for the highlight to
 * survive.
 */
using UnityEngine;

public class MenuCell_Region : MonoBehaviour {

    /// <summary>
    /// For the "all" entry, region is whatever mRegion held before, which is null on a fresh cell.
    /// </summary>
    public delegate void MenuCell_Region_OnTouch( Protocol.MsgRegion region, bool showAll );
    MenuCell_Region_OnTouch mDeleOnTouch;

    Protocol.MsgRegion mRegion;
    bool mShowAll;

    public Protocol.MsgRegion Region { get{ return mRegion; } }

    void Start () {
        this.SetBtnHandler("Bg", "OnClick");
    }
	
	void Update () {
	}

    /// <summary>
    /// Selected and unselected states use different colors for the button in every state and for
    /// the title.
    /// </summary>
    public void SetSelected( bool selected )
    {
        UIButton btn = transform.Find("Bg").GetComponent<UIButton>();
        UILabel title = transform.Find("Title").GetComponent<UILabel>();

        btn.defaultColor = (selected) ? new Color( 0.96078431372549f, 0.76862745098039f, 0.098039215686275f ) : new Color( 171f/255f, 201f/255f, 206f/255f );
        btn.pressed = (selected) ? new Color( 0.96078431372549f, 0.76862745098039f, 0.098039215686275f ) : new Color( 171f/255f, 201f/255f, 206f/255f );
        btn.hover = (selected) ? new Color( 0.96078431372549f, 0.76862745098039f, 0.098039215686275f ) : new Color( 171f/255f, 201f/255f, 206f/255f );
        btn.disabledColor = (selected) ? new Color( 0.96078431372549f, 0.76862745098039f, 0.098039215686275f ) : new Color( 171f/255f, 201f/255f, 206f/255f );
        title.color = (selected) ? new Color(0.972549f, 0.9490196f, 0.9490196f) : new Color( 42f/255f, 40f/255f, 40f/255f );
    }

    /// <summary>
    /// Restores the unselected colors and sets the enabled state and title. The "all" entry is
    /// always enabled.
    /// </summary>
    public void CheckEnabled()
    {
        UIButton btn = transform.Find("Bg").GetComponent<UIButton>();
        UILabel title = transform.Find("Title").GetComponent<UILabel>();

        btn.defaultColor = new Color(171f / 255f, 201f / 255f, 206f / 255f);
        btn.pressed = new Color(171f / 255f, 201f / 255f, 206f / 255f);
        btn.hover = new Color(171f / 255f, 201f / 255f, 206f / 255f);
        btn.disabledColor = new Color( 128f/255f, 128f/255f, 128f/255f );

        // 全て
        if (mShowAll)
        {
            btn.isEnabled = true;
            title.text = Melsanor.StringTable.Get( "str.all" );
        }
        else
        {
            btn.isEnabled = (Melsanor.UserDataManager.instance.GetUserRegionByUid(mRegion.uid) != null);
            title.text = Melsanor.StringTable.Get( mRegion.title );
        }
    }

    public void SetData( Protocol.MsgRegion region, bool showAll, MenuCell_Region_OnTouch dele )
    {
        mDeleOnTouch = dele;
        mShowAll = showAll;

        // For the "all" entry the passed region is ignored and mRegion is left unchanged.
        if( showAll == false )
        {
            mRegion = region;
        }

        CheckEnabled();
    }

    void OnClick()
    {
        // Ownership is checked again at click time because it may have changed since CheckEnabled
        // last ran.
        if(!mShowAll)
        {
            if(Melsanor.UserDataManager.instance.GetUserRegionByUid(mRegion.uid) == null)
            {
                return;
            }
        }

        if (mDeleOnTouch != null)
        {
            mDeleOnTouch(mRegion, mShowAll);
        }
    }
}
