/*
 * Shows the giant raid difficulty picker. create instantiates the prefab and stretches its Mask to
 * the screen, and Start fills the labels and the entry cost. Each button handler sets isFinish_,
 * plays a sound and writes the chosen MenuMode as an int to WebApiClient.Difficulty.
 */
using UnityEngine;

public class giganticRaidBossDifficulty : MonoBehaviour {

	//-----外部データ
	public SpriteText[] descText_;
	public SpriteText descriptionText_;
	public SpriteText costText_;
	public GameObject[] buttonItems_;
	
	private bool isFinish_;

	/// <summary>
	/// Stored as ints: Hard is 0, Normal 1, Easy 2 and Close 3.
	/// </summary>
	public enum MenuMode
	{
		Hard,
    	Normal,
		Easy,
    	Close
	}

	public static GameObject create() {
		GameObject orgWindow = SceneResources.load<GameObject>("giganticModeSelection");

		GameObject window = (GameObject)GameObject.Instantiate(orgWindow);

		Transform mask = window.transform.FindChild( "Mask" );
		// The Mask sprite and its collider are sized to the full configured screen. Without a Mask
		// child, the window is returned as it is.
		if ( mask != null )
		{
			SimpleSprite maskSprite = mask.GetComponent<SimpleSprite>();
			float width  = ServiceLocator<Configs>.Instance.ScreenWidth;
			float height = ServiceLocator<Configs>.Instance.ScreenHeight;
			maskSprite.SetSize( width, height );

			BoxCollider maskCollider = mask.GetComponent<BoxCollider>();
			maskCollider.size = new Vector3( width, height, 0f );
		}

		return window;
	}

	void Start()
	{
		isFinish_ = false;

		// The cost shown always comes from index 2 of battlePointDifficulty.
		int enterPoint = Singleton<BattleGiganticRaidBossCache>.Instance.battlePointDifficulty[2];
		MessageTableAccessor msgTable = Singleton<MessageTableAccessor>.Instance;

		descriptionText_.Text = msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_DIFFICULTY_DESCRIPTION");
		costText_.Text = string.Format( msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_DIFFICULTY_COST"), enterPoint );
		for( int i=0; i<descText_.Length; i++ ){
			msgTable = Singleton<MessageTableAccessor>.Instance;
			// Labels use keys ending in _00, _01 and so on by index, so the order of descText_
			// must match.
			descText_[i].Text = msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_DIFFICULTY_BUTTON_0"+i);
		}

		//ユーザーレベルで出現する場所を制限
		int userLevel = Singleton<UserStatus>.Instance.getLevelValue();
		// Below level 20 the first button is disabled, and its label is overwritten by the level
		// notice.
		if( userLevel < 20  ){
			buttonItems_[0].GetComponent<UIButton>().SetControlState( UIButton.CONTROL_STATE.DISABLED );
			msgTable = Singleton<MessageTableAccessor>.Instance;
			descText_[0].Text = msgTable.getMessage("RAIDBOSS_MSG_GIGANTIC_DIFFICULTY_LEVEL_NOTICE");
		}
	}

	// Update is called once per frame
	void Update () {

	}

	void Awake()
	{
	}

	public bool isFinish(){
		return isFinish_;
	}

	public void toHardGigantic(){
		Debug.Log("select Hard Mode");
		isFinish_ = true;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se081");
		ServiceLocator<WebApiClient>.Instance.Difficulty = (int)MenuMode.Hard;
	}

	public void toNormalGigantic(){
		Debug.Log("select Normal Mode");
		isFinish_ = true;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se081");
		ServiceLocator<WebApiClient>.Instance.Difficulty = (int)MenuMode.Normal;
	}

	public void toEasyGigantic(){
		Debug.Log("select Easy Mode");
		isFinish_ = true;
		ServiceLocator<SoundPlayer>.Instance.sePlay("se081");
		ServiceLocator<WebApiClient>.Instance.Difficulty = (int)MenuMode.Easy;
	}

	public void onClose(){
		Debug.Log("select onClose");
		isFinish_ = true;
		// Closing plays a different sound from the three difficulty picks.
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		ServiceLocator<WebApiClient>.Instance.Difficulty = (int)MenuMode.Close;
	}
}
