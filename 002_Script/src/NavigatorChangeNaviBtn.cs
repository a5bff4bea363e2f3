/*
 * Shows one navigator's bust-up picture and makes it clickable. setup fills in the gender icon and
 * the "now setting" marker, scales and positions the parts for the screen layout, and loads the
 * texture asynchronously, flagging completion for readers such as the name plate. Each frame,
 * Update raycasts from the mouse; hovering over this object's collider tracks the cursor. A Fire1
 * press sends the configured method to the receiver object along with the navigator id, then
 * blocks further clicks until enable(true).
 */
using UnityEngine;
using System.Collections;

public class NavigatorChangeNaviBtn : MonoBehaviour {
	//=========================================================================
	// Field.
	//=========================================================================
	//--------------------------------
	// static
	private const int NowSettingLow_g   = 65;
	private const int NowSetting1Mid_g  = 175;
	private const int NowSetting2Mid_g  = 95;
	private const int SexLow_g          = 163;
	private const int SexMid_g          = 253;
	private const int NamePlateLow_g    = 112;
	private const int NamePlateMid_g    = 152;

	//--------------------------------

	//--- メッセージ設定 ---
	public	GameObject	messageReceiveObject = null;

	//--- 選択時の送りコマンド ---
	public	string		methodName		= string.Empty;
	public	string		navigatorId		= string.Empty;

	private bool bCursor;
	private bool bEnable	= true;
	/// <summary>
	/// Set by the texture load callback and polled through isFinishLoadingTex.
	/// </summary>
	private bool bFinishLoading;

	private Color onColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	//=========================================================================
	// Function.
	//=========================================================================
	void onCursorIn() {
		bCursor = true;
		if (bEnable) {
			renderer.material.color	= onColor;
		}
	}

	void onCursorOut() {
		bCursor = false;
	}

	void onCursor() {

	}

	void onClick() {
		if (bEnable) {
			// Nothing is sent unless both a receiver and a method name are set, but the button is
			// still disabled.
			if (messageReceiveObject != null && methodName != string.Empty) {
				Hashtable hash;
				messageReceiveObject.SendMessage(methodName,
												 hash = new Hashtable()
												 {
													{ "navigatorId", (object)navigatorId }
												 },
												 SendMessageOptions.DontRequireReceiver);
			}
			enable(false);
		}
	}

	public void setup(string navigatorId, bool isSetting) {
		this.navigatorId	= navigatorId;

		Transform sex_m_tr	= transform.FindChild("Sex_Male");
		Transform sex_f_tr	= transform.FindChild("Sex_Female");
		
		// Only the icon matching the table's sex type is shown; any other value leaves both icons
		// hidden.
		if( sex_m_tr != null && sex_f_tr != null ) {
			GameObject sex_m_go	= sex_m_tr.gameObject;
			GameObject sex_f_go	= sex_f_tr.gameObject;
			sex_m_go.SetActiveRecursively(false);
			sex_f_go.SetActiveRecursively(false);
			
			string sexType		= Singleton<NavigatorTableAccessor>.Instance.getSexType(navigatorId);
			if( sexType == "male" ) {
				sex_m_go.SetActiveRecursively( true );
			} else if( sexType == "female" ) {
				sex_f_go.SetActiveRecursively( true );
			}
		}
		
		Transform nowsetting_tr	= transform.FindChild("NowSetting");
		if (nowsetting_tr != null) {
			nowsetting_tr.gameObject.SetActiveRecursively(isSetting);
		}
		SimpleSprite sprite = GetComponent<SimpleSprite>();
		
		// バストアップと名前プレートの作業
		Vector3 ua;
		Transform nameplate_tr	= transform.FindChild("NamePlate");
		// Scales from a 720-pixel reference height; at a height of 1080 the factor is 1.5, making
		// the sprite 1536 by 1536.
		float heightScale	= ServiceLocator<Configs>.Instance.ScreenHeight / 720.0f;
		sprite.SetSize( 1024 * heightScale, 1024 * heightScale );
		
		if( ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low ) {
			if( sex_m_tr ) {
				SwapPosY( sex_m_tr.gameObject, SexLow_g );
			}
			if( sex_f_tr ) {
				SwapPosY( sex_f_tr.gameObject, SexLow_g );
			}
			if( nowsetting_tr ) {
				SwapPosY( nowsetting_tr.gameObject, NowSettingLow_g );
			}
			if( nameplate_tr ) {
				SwapPosY( nameplate_tr.gameObject, NamePlateLow_g );
				nameplate_tr.GetComponent<SimpleSprite>().SetSize( 384, 96 );
			}
			
		} else {
			if( sex_m_tr ) {
				SwapPosY( sex_m_tr.gameObject, SexMid_g );
			}
			if( sex_f_tr ) {
				SwapPosY( sex_f_tr.gameObject, SexMid_g );
			}
			if( nowsetting_tr ) {
				// In the Mid layout the marker goes to 175 when both gender icons exist, and to 95
				// otherwise.
				SwapPosY( nowsetting_tr.gameObject, ( sex_m_tr && sex_f_tr ) ? NowSetting1Mid_g : NowSetting2Mid_g );
			}
			if( nameplate_tr ) {
				SwapPosY( nameplate_tr.gameObject, NamePlateMid_g );
				nameplate_tr.GetComponent<SimpleSprite>().SetSize( 512, 128 );
			}
		}
		// バストアップテクスチャのロード
		NavigatorChangeTexLoader.load(
			navigatorId,
			0,
			NavigatorChangeTexLoader.Type.BustUp,
			(Texture2D tex) => {
				// The load can finish later; if the object no longer exists, the texture
				// assignment is skipped, but the flag is still set.
				if( gameObject != null ) {
					gameObject.renderer.material.mainTexture = tex;
				}
				bFinishLoading = true;
			});
	}
	
	void SwapPosY( GameObject go, float y ) {
		Vector3 pos  = go.transform.localPosition;
		pos.y  = y;
		go.transform.localPosition = pos;
	}


	public void enable(bool isEnable) {
		bEnable		= isEnable;
	}
	
	public bool isFinishLoadingTex() {
		return bFinishLoading;
	}
	
	public Texture getTexture() {
		return gameObject.renderer.material.mainTexture;
	}

	void Start() {

	}

	void Update() {
		Ray ray             = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit    = new RaycastHit();
		if (Physics.Raycast(ray, out hit)) {
			GameObject hitObject    = hit.collider.gameObject;
			if (hitObject == gameObject) {
					if (!bCursor) {
						onCursorIn ();
					}

					onCursor ();

					if (Input.GetButtonDown ("Fire1")) {
						onClick ();
					}
			}
		} else {
			// Cursor-out fires only when the ray hits no collider at all.
			if (bCursor) {
				onCursorOut ();
			}
		}
	}
}
