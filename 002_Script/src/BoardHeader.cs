/*
 * Drives the board's header bar. The back and castle-town buttons call into the BoardControl on
 * controlObject_. The title sprite plays an animation named after the category. The header also
 * switches between its "labelBoard" and "title" children and enables or disables both buttons
 * together.
 */
using UnityEngine;

public class BoardHeader : MonoBehaviour
{

	public GameObject titleObject_;
	/// <summary>
	/// A child path under this transform, used by visibleCastleTown.
	/// </summary>
	static	string	gCastleButton_ = "naviLayout" + "/backButton/" + "btnCastleTown";
	
	public	enum	Category
	{
		FriendCollection,
		Country,
		GuildCollection,
		Guild,
		Alliance,
		TenkaWakeme,
		QAndA,
		Camp,
		Strategy,
		Num,
	}
	
	/// <summary>
	/// Indexed by (int)Category, so the order must match the enum; Num has no entry.
	/// </summary>
	readonly static private string[] categoryName = {
		"friendCollection",
		"country",
		"guildCollection",
		"guild",
		"alliance",
		"tenkaWakeme",
		"QAndA",
		"camp",
		"strategy",
	};

	public	GameObject	btnBack_;
	public	GameObject	btnCastleTown_;

	public	GameObject	controlObject_;
	
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
	
	// 戻るボタン.
	void OnBack()
	{
		// Assumes controlObject_ carries a BoardControl component.
		controlObject_.GetComponent<BoardControl>().onHeaderBack();
	}
	
	void OnCastleTown()
	{
		controlObject_.GetComponent<BoardControl>().onCastleTown();
	}
	
	// 非表示中のタイトル
	public bool changeVisibleBoardTitle
	{
		set
		{
            GameObject gobj = transform.FindChild("labelBoard").gameObject;
            // The XOR writes only on a change. labelBoard follows value and title takes the
            // opposite.
            if (gobj.active ^ value)
            {
                gobj.active = value;
            }
            gobj = transform.FindChild("title").gameObject;
            if (gobj.active == value)
            {
                gobj.active = !value;
            }
		}
	}
	
	// カテゴリタイトルを変更.
	public void setTitle( Category ctg )
	{
		// Num or any larger value is ignored.
		if( ctg < Category.Num ) {
            (titleObject_.GetComponent<PackedSprite>() as AutoSpriteBase).PlayAnim(categoryName[(int)ctg]);
		}
	}
	
	public void setCategoryButtonEnable( Category ctg, bool bEnable )
	{
	}

	public	bool visibleCastleTown
	{
		get{ return this.transform.FindChild( gCastleButton_ ).gameObject.active;	}
		set {
			GameObject castleButtonObj = this.transform.FindChild( gCastleButton_ ).gameObject;
			if( castleButtonObj.active ^ value ) {
				castleButtonObj.active = value;
			}
		}
	}
	
	public void setButtonAllEnable( bool bEnable  )
	{
		// Both buttons always get the same state: NORMAL when enabled, DISABLED otherwise.
		btnBack_.GetComponent<UIButton>().SetControlState( bEnable?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED );
		btnCastleTown_.GetComponent<UIButton>().SetControlState( bEnable?UIButton.CONTROL_STATE.NORMAL:UIButton.CONTROL_STATE.DISABLED );
	}
	
	public bool Visible
	{
		get
		{
			return this.gameObject.active;
		}
		
		set
		{
			// Acts only on a change. For example, Visible = false hides the header tree, then
			// shows labelBoard and hides title.
			if (this.gameObject.active ^ value)
			{
				this.gameObject.SetActiveRecursively( value );
					this.changeVisibleBoardTitle = !value;
			}
		}	
	}
}
