/*
 * Fills a team's result panel. Start branches on mode: None blanks every term and value text and
 * hides the logos, result icons and action text. Any other mode shows the team logo, rebuilds the
 * result and occupation icons under resultStateRoot, and writes labels from MessageTableAccessor.
 * Single shows only the pre-change values, while Battle shows pre and post values joined by an
 * arrow message. Setters store fields, and reflesh re-runs Start so changes made after the first
 * frame take effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StrategyResultTeamInfo : MonoBehaviour {
	static Dictionary<string, int>	unitId_image_texIndexTable;
	
	
	public SpriteText	player_term;
	public SpriteText	player_value;
	public SpriteText	soldier_term;
	public SpriteText	soldier_value;
	public SpriteText	helpEffect_term;
	public SpriteText	helpEffect_value;
	public SpriteText	selectActionText;
	public SpriteText	merit_term;
	public SpriteText	merit_value;
	
	public GameObject	logo_east;
	public GameObject	logo_west;
	
	public ResultState	resultState;
	public OccupationState	occupationState;
	/// <summary>
	/// Parent for the icons made by setResultState; it is emptied on every call.
	/// </summary>
	public GameObject	resultStateRoot;			//!< 勝敗の表示をドットで表示するために一覧
	
	/// <summary>
	/// Single mode displays only the pre_ values; other non-None modes show both pre and post.
	/// </summary>
	public int	pre_playerNum		= 1;		/*!< プレイヤー人数(変更前) */
	public int	post_playerNum		= 1;		/*!< プレイヤー人数(変更後) */
	public int	pre_soldierNum		= 120000;	/*!< 兵力(変更前) */
	public int	post_soldierNum		= 119000;	/*!< 兵力(変更後) */
	public int	helpRatio			= 12;		/*!< 援護倍率 */
	public int	atk					= 200;		/*!< 戦闘による兵力変動 */
	public int	building			= 150;		/*!< 砦の建設、導入による変動値 */
	public int	refill				= 75;		/*!< 詰める施設による兵力変動 */
	public int	others				= 300;		/*!< その他による兵力の変動 */
	public int	merit				= 11000;	/*!< 個人戦功 */

	public Mode	mode				= Mode.Battle;
	public Team	team				= Team.East;



	// Use this for initialization
	void Start () {
		// メッセージ
		MessageTableAccessor msgAccesor = Singleton<MessageTableAccessor>.Instance;
		
		
		// ----------------
		// どちらかが情報が空
		if( mode == Mode.None ){
			// Passing None hides both logos, and with None states no new icons are placed under
			// resultStateRoot.
			setTeam( Team.None );
			setResultState( ResultState.None, OccupationState.None );
			
			player_term.Text = string.Empty;
			soldier_term.Text = string.Empty;
			helpEffect_term.Text = string.Empty;
			merit_term.Text = string.Empty;
			
			player_value.Text = string.Empty;
			soldier_value.Text = string.Empty;
			helpEffect_value.Text = string.Empty;
			merit_value.Text = string.Empty;
			
			selectActionText.gameObject.SetActiveRecursively( false );
		}
		// --------------
		// 通常の場合
		else{
			selectActionText.gameObject.SetActiveRecursively( true );
			
			// チーム
			setTeam( team );
			setResultState( resultState, occupationState );
			
			// テキスト
			string str_arrow	= msgAccesor.getMessage("STRATEGY_MSG_LOG_ARROW");
			string str_percent	= msgAccesor.getMessage("STRATEGY_MSG_LOG_PERCENT");
			
			player_term.Text	= msgAccesor.getMessage("STRATEGY_MSG_LOG_PLAYER_TERM");
			soldier_term.Text	= msgAccesor.getMessage("STRATEGY_MSG_LOG_SOLDIER_TERM");
			helpEffect_term.Text= msgAccesor.getMessage("STRATEGY_MSG_LOG_HELPEFFECT_TERM");
			merit_term.Text		= msgAccesor.getMessage("STRATEGY_MSG_LOG_MERIT_TERM");
			
			if( mode == Mode.Single ){
				// {0:d} prints the integer without separators, so 120000 shows as 120000.
				player_value.Text	= 		string.Format("{0:d}", pre_playerNum);
				soldier_value.Text	= 		string.Format("{0:d}", pre_soldierNum);
				
				helpEffect_value.Text	= 	string.Format("{0:d} {1}", helpRatio, str_percent);
				
				merit_value.Text = merit.ToString();
			}
			else{
				// With the defaults this gives 120000, the arrow message, then 119000, separated
				// by spaces.
				player_value.Text	= 		string.Format("{0:d} {1} {2:d}", pre_playerNum, str_arrow, post_playerNum);
				soldier_value.Text	= 		string.Format("{0:d} {1} {2:d}", pre_soldierNum, str_arrow, post_soldierNum);
				
				helpEffect_value.Text	= 	string.Format("{0:d} {1}", helpRatio, str_percent);
				
				merit_value.Text = merit.ToString();
			}			
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// None blanks the panel, Single shows single values, and any other value takes the pre-to-post
	/// branch.
	/// </summary>
	public enum Mode{
		None,
		Single,
		Battle,
	}
	

	public enum Team
	{
		None,
		East,
		West,
	}
	
	/// チームの指定
	public void setTeam( Team team )
	{
		// Stored so that reflesh reapplies the same team.
		this.team = team;
		
		if( team == Team.None ){
			logo_east.SetActiveRecursively( false );
			logo_west.SetActiveRecursively( false );
		}
		else if( team == Team.East ){
			logo_east.SetActiveRecursively( true );
			logo_west.SetActiveRecursively( false );
		}
		else{
			logo_east.SetActiveRecursively( false );
			logo_west.SetActiveRecursively( true );
		}
	}
	
	/// <summary>
	/// Any name other than exactly east or west, including other casing or null, falls back to
	/// East.
	/// </summary>
	public void setTeamFromName( string teamName)
	{
		switch( teamName ){
		case "east":
			setTeam( Team.East );
			break;
		case "west":
			setTeam( Team.West );
			break;
		default:
			setTeam( Team.East );
			break;
		}
	}

	
	// -------------------------------------
	// ◆勝敗の時の表示関連
	public enum ResultState {
		None,
		
		Win,
		Lose,
		LoseClose,
		WinClose,
		Destruct,
		Occupate,
		Coution,
		Advantage,
		Disadvantage,
	}
	
	public enum OccupationState {
		None,
		
		AttackSuccess,
		AttackFail,
		DefenceSuccess,
		DefenceFail,
		Deadlock,
	}
	
	// 全ての子供を削除する
	void destroyAllChildren( GameObject parent ){
		if( parent == null ){
			return;
		}

		for (int i = 0; i < parent.transform.GetChildCount(); ++i)
		{
			Destroy( parent.transform.GetChild(i).gameObject );
		}
	}
	
	// 戦況の時の表示
	public void setResultState( ResultState rs, OccupationState os ){
		resultState = rs;
		occupationState = os;
		
		
		// 一旦、全て削除
		destroyAllChildren( resultStateRoot );
		
		// ------------------
		// 勝敗の配置
		if( rs != ResultState.None ){
			// None is excluded by the check above; for example, WinClose loads ui8_040_054_1.
			Hashtable resultIndexTable = new Hashtable(){
					{ ResultState.Win, "044" },
					{ ResultState.Lose, "045" },

					{ ResultState.WinClose, "054" },
					{ ResultState.Advantage, "055" },
					{ ResultState.LoseClose, "056" },
					{ ResultState.Disadvantage, "057" },

					{ ResultState.Destruct, "058" },
					{ ResultState.Occupate, "059" },
					{ ResultState.Coution, "060" },
			};
			
			string resultIconPath = "ui8_040_" + resultIndexTable[ rs ].ToString() + "_1";
			GameObject resultIcon = SceneResources.load<GameObject>( resultIconPath );
			GameObject resultObj = (GameObject)Instantiate( resultIcon );
			resultObj.transform.parent = resultStateRoot.transform;
			// The result icon sits at the root origin, while the occupation icon is placed 42
			// units below it.
			resultObj.transform.localPosition = new Vector3( 0, 0, 0 );	// 位置を調整
		}

		
		// ------------------
		// 戦線の配置
		if( os != OccupationState.None ){
			Hashtable occupationIndexTable = new Hashtable(){
					{ OccupationState.AttackSuccess,	"061" },
					{ OccupationState.AttackFail,		"062" },
					{ OccupationState.DefenceSuccess,	"063" },
					{ OccupationState.DefenceFail,		"064" },
					{ OccupationState.Deadlock,			"065" },
			};
			
			string resultIconPath = "ui8_040_" + occupationIndexTable[ os ].ToString() + "_1";
			GameObject occupationIcon = SceneResources.load<GameObject>( resultIconPath );
			GameObject occupationObj = (GameObject)Instantiate( occupationIcon );
			occupationObj.transform.parent = resultStateRoot.transform;
			occupationObj.transform.localPosition = new Vector3( 0, -42, -10 );	// 順番アイコンに重ならないように調整
		}
	}
	
	
	// ----------------------
	// ◆モード関連
	
	// 再設定する
	public void reflesh(){
		// Start rereads mode, team and both states, so the panel is rebuilt from the current
		// fields.
		Start();	// 再設定する
	}
	
	/// モードの設定
	public void setMode( Mode m ){
		// Only stored; the panel changes on the next Start or reflesh.
		mode = m;
	}
}
