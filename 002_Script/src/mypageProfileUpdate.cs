/*
 * Loads and shows the player's profile: name, level, country and attribute, point totals, counts,
 * soul totals and the self-introduction with its three habit choices. The first setup requests the
 * profile over the RPC queue and caches the response in hash_; later setups rebuild the display
 * from that cache without a request. init fills every field from a profile table, and
 * bkupTendencyData keeps the self-introduction in the shape getTendency hands to the edit window.
 * update applies an edited introduction to the display, UserStatus, the backup and the cached
 * table alike. Update re-lays out the player name when the screen size changes.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// プロフィールページ、更新処理。
/// </summary>
public class mypageProfileUpdate : mypageUpdate
{

	#region ユーザ情報系
	/// <summary>プロフィール項目郡の表示オブジェクト。</summary>
	public GameObject info_g;
	/// <summary>将官名。</summary>
	public TextMesh playerName_g;
	/// <summary>将官レベル。</summary>
	public SpriteText playerLevelValue_g;

	/// <summary>国属性。</summary>
	public SpriteText attribute_g;
	/// <summary>国属性。</summary>
	public SpriteText attributeValue_g;
	/// <summary>国属性のアイコン</summary>
	public PackedSprite attributeIcon_g;

	/// <summary>所属国。</summary>
	public SpriteText nation_g;
	/// <summary>所属国。</summary>
	public SpriteText nationValue_g;

	/// <summary>政治力。</summary>
	public SpriteText pp_g;
	/// <summary>政治力。</summary>
	public SpriteText ppValue_g;

	/// <summary>クエスト力。</summary>
	public SpriteText mp_g;
	/// <summary>クエスト力。</summary>
	public SpriteText mpValue_g;

	/// <summary>討伐戦力。</summary>
	public SpriteText bp_g;
	/// <summary>討伐戦力。</summary>
	public SpriteText bpValue_g;

	/// <summary>武将数。</summary>
	public SpriteText bushou_g;
	/// <summary>武将数。</summary>
	public SpriteText bushouValue_g;

	/// <summary>術札数。</summary>
	public SpriteText drafts_g;
	/// <summary>術札数。</summary>
	public SpriteText draftsValue_g;

	/// <summary>建設物件数。</summary>
	public SpriteText buildings_g;
	/// <summary>建設物件数。</summary>
	public SpriteText buildingsValue_g;

	/// <summary>友達。</summary>
	public SpriteText friend_g;
	/// <summary>友達。</summary>
	public SpriteText friendValue_g;

	/// <summary>ギルド。</summary>
	public SpriteText guild_g;
	/// <summary>ギルド。</summary>
	public SpriteText guildValue_g;

	/// <summary>官位。</summary>
	public SpriteText rank_g;
	/// <summary>官位。</summary>
	public SpriteText rankValue_g;

	/// <summary>称号。</summary>
	public SpriteText title_g;
	/// <summary>称号。</summary>
	public SpriteText titleValue_g;


	/// <summary>目標ソウル。</summary>
	public SpriteText redSoul_g;
	/// <summary>目標ソウル。</summary>
	public SpriteText redSoulValue_g;

	/// <summary>目標ソウル。</summary>
	public SpriteText blueSoul_g;
	/// <summary>目標ソウル。</summary>
	public SpriteText blueSoulValue_g;

	/// <summary>目標ソウル。</summary>
	public SpriteText purpleSoul_g;
	/// <summary>目標ソウル。</summary>
	public SpriteText purpleSoulValue_g;

	/// <summary>目標ソウル。</summary>
	public SpriteText yellowSoul_g;
	/// <summary>目標ソウル。</summary>
	public SpriteText yellowSoulValue_g;

	/// <summary>目標ソウル。</summary>
	public SpriteText greenSoul_g;
	/// <summary>目標ソウル。</summary>
	public SpriteText greenSoulValue_g;

	/// <summary>目標ソウル。</summary>
	public SpriteText blackSoul_g;
	/// <summary>目標ソウル。</summary>
	public SpriteText blackSoulValue_g;

	/// <summary>目標ソウル。</summary>
	public SpriteText whiteSoul_g;
	/// <summary>目標ソウル。</summary>
	public SpriteText whiteSoulValue_g;

	#endregion

	#region 自己紹介系
	/// <summary>自己紹介。</summary>
	public SpriteText selfIntroduction_g;
	/// <summary>自己紹介。</summary>
	public TextMesh selfIntroductionValue_g;
	/// <summary>自己紹介推奨ポイント。</summary>
	public SpriteText tendency1_g;
	/// <summary>自己紹介推奨ポイント。</summary>
	public SpriteText tendency1Value_g;
	/// <summary>自己紹介推奨ポイント。</summary>
	public SpriteText tendency2_g;
	/// <summary>自己紹介推奨ポイント。</summary>
	public SpriteText tendency2Value_g;
	/// <summary>自己紹介推奨ポイント。</summary>
	public SpriteText tendency3_g;
	/// <summary>自己紹介推奨ポイント。</summary>
	public SpriteText tendency3Value_g;
	#endregion
	
	/// <summary>プロフィールハッシュ。</summary>
	private Hashtable hash_;

	/// <summary>アトリビュートID。</summary>
	private string attributeId_;

	/// <summary>
	/// Screen size at the last name layout; Update compares against it to detect a change.
	/// </summary>
	private Vector2 screenSize;

	/// <summary>将官名。</summary>
	private string playerName_;

	/// <summary>将官レベル。</summary>
	private int level_;
	/// <summary>レイドボス累計参加ポイント。</summary>
	private int raidBossPoint_;

	#region 履歴バックアップ用
	/// <summary>
	/// Backup of the self-introduction in the form getTendency returns: the message, each habit's
	/// category as an int and each habit's value index.
	/// </summary>
	private string message_;
	private int key1_;
	private int key2_;
	private int key3_;
	private int value1_;
	private int value2_;
	private int value3_;
	#endregion

	/// <summary>将官名。</summary>
	private GUISysfontReplacer SysfontPlayerName_ = null;
	/// <summary>ソウルボイス。(1022 の仕様変更に伴って変更)</summary>
	public SpriteText introductionText_;

	public override void setup()
	{
		//トグルの有効化を行う。
		gameObject.SetActiveRecursively(true);

		//初回のみロード。
		if (!isLoaded_) {
			// Until the first valid response arrives the info group stays hidden; load shows it
			// after the profile has been applied.
			info_g.SetActiveRecursively(false);
			load();
		} else {
			info_g.SetActiveRecursively(true);
			// The cached table includes any edits that update has written into it, so they survive
			// this rebuild.
			init(hash_);
		}
		screenSize = new Vector2(Screen.width, Screen.height);

		MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;

		// Label texts are set on every setup, whether or not the profile data has arrived yet.
		introductionText_.Text = mta.getMessage("SP_MSG_MYPAGE_INTRODUCTION");

		attribute_g.Text = mta.getMessage("MYPAGE_MSG_DESC_LIBERAL");
		nation_g.Text = mta.getMessage("MYPAGE_MSG_DESC_COUNTRY");
		friend_g.Text = mta.getMessage("MYPAGE_MSG_DESC_FRIEND");
		rank_g.Text = mta.getMessage("MYPAGE_MSG_DESC_OFFICIALRANK");
		pp_g.Text = mta.getMessage("MYPAGE_MSG_DESC_POLITIC_POINT");
		mp_g.Text = mta.getMessage("MYPAGE_MSG_DESC_QUEST_POINT");
		bp_g.Text = mta.getMessage("MYPAGE_MSG_DESC_BATTLE_POINT");
		bushou_g.Text = mta.getMessage("MYPAGE_MSG_DESC_CHARACTER_COUNT");
		buildings_g.Text = mta.getMessage("MYPAGE_MSG_DESC_BUILDING_COUNT");
		drafts_g.Text = mta.getMessage("MYPAGE_MSG_DESC_CARD_COUNT");
		redSoul_g.Text = mta.getMessage("MYPAGE_MSG_DESC_RED_SOUL");
		blueSoul_g.Text = mta.getMessage("MYPAGE_MSG_DESC_BLUE_SOUL");
		purpleSoul_g.Text = mta.getMessage("MYPAGE_MSG_DESC_PURPLE_SOUL");
		yellowSoul_g.Text = mta.getMessage("MYPAGE_MSG_DESC_YELLOW_SOUL");
		greenSoul_g.Text = mta.getMessage("MYPAGE_MSG_DESC_GREEN_SOUL");
		blackSoul_g.Text = mta.getMessage("MYPAGE_MSG_DESC_BLACK_SOUL");
		whiteSoul_g.Text = mta.getMessage("MYPAGE_MSG_DESC_WHITE_SOUL"); 
	}

	/// <summary>
	/// 更新。
	/// </summary>
	private void Update()
	{
		// 画面比が変わっていたら名前の位置をかえる。
		if (screenSize.x != Screen.width || screenSize.y != Screen.height) {
			// Storing the new size first stops the relayout from repeating on every frame.
			screenSize.x = Screen.width;
			screenSize.y = Screen.height;

			initPlayer(playerName_, level_);
		}
	}
	
	/// <summary>
	/// プロフィール情報の読み込み。
	/// </summary>
	private void load()
	{
		// IsLoading is set before the request and cleared as soon as the response arrives, whether
		// or not the response holds a profile.
		IsLoading = true;
		
		ServiceLocator<RpcQueue>.Instance.reliable(
			(sender) =>
			{
				WebApiClient wClient = (WebApiClient)sender;
				wClient.getPlayerProfile( (result) =>
				{
					Hashtable hash = (Hashtable)result;
				
					IsLoading = false ;

					// Only a response containing username is treated as a profile. Anything else
					// leaves the page hidden and the loaded flag unset, so the next setup requests
					// again.
					if (hash.ContainsKey("username")) {
						hash_ = hash;
						init(hash);
						isLoaded_ = true;
						info_g.SetActiveRecursively(true);
						// attributeId_ was set by setCountry inside init, so the icon is chosen
						// after init: HUMAN plays frame 0, ONI 1 and EVIL 2, and any other value
						// leaves the frame as it is.
						switch (attributeId_.ToUpper()) {
						case "HUMAN": 		attributeIcon_g.PlayAnim(0); break;
						case "ONI": 	attributeIcon_g.PlayAnim(1); break;
						case "EVIL": 	attributeIcon_g.PlayAnim(2); break;
						}
					}

					// Per-map values are applied to UserStatus even when the username check above
					// failed.
					if (hash.ContainsKey("eachKokudaka")) {
						Hashtable hashKokudaka = (Hashtable)hash["eachKokudaka"];
						UserStatus us = Singleton<UserStatus>.Instance;
    		            if( null!=us )
						{
    		            	for(int i = 0; i < UserStatus.defaultMapCount_g; i++)
							{
    		            	    if(hashKokudaka.ContainsKey(i.ToString()))
							    {
    		        	            // Keys are map indices as decimal strings and values are
    		        	            // unboxed as double, then truncated to int. For example, key
    		        	            // "2" holding 1500.0 updates map 2 with 1500; missing indices
    		        	            // are skipped.
    		        	            int mapKokudaka = (int)(double)hashKokudaka[i.ToString()];
    		        	        	us.updateMapKokudaka(i, mapKokudaka);
							    }
							}
						}
					}
				} );
			}
		);
	}

	/// <summary>
	/// 初期化。
	/// </summary>
	/// <param name="profileHash">プロフィール情報ハッシュ。</param>
	private void init(Hashtable profileHash)
	{
		MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;

		HashAccessor ha = new HashAccessor(profileHash);

		// Level and name are kept in fields so that Update can redraw the name later without the
		// table.
		level_ = ha.getInt("level");
		playerName_ = ha.getString("username");
		initPlayer(playerName_, level_);
		raidBossPoint_ = ha.getInt("raidBossPoint");
		// setCountry also sets attributeId_, which load reads after this method returns.
		setCountry(ha.getString("country"));
		setPoint(ha.getHash("politicPoint"), ppValue_g);
		setPoint(ha.getHash("missionPoint"), mpValue_g);
		setPoint(ha.getHash("battlePoint"), bpValue_g);
		string slash = mta.getMessage("SYSTEM_MSG_SLASH");

		UserStatus us = Singleton<UserStatus>.Instance;
		// Counts are right-aligned to three digits around the slash message, so 12 characters
		// against a maximum of 50 give " 12", the slash, then " 50".
		bushouValue_g.Text = string.Format("{0,3:D}{1}{2,3:D}", ha.getInt("characterCount"), slash, us.MaxCharacterCount); 
		draftsValue_g.Text = string.Format("{0,5:D}", ha.getInt("tacticCount"));
		buildingsValue_g.Text = string.Format("{0,3:D}{1}{2,3:D}", ha.getInt("buildingCount"), slash, us.MaxBuildingCount);
		rankValue_g.Text = Singleton<CountryRankTableAccessor>.Instance.getName(ha.getString("rank"));
		title_g.Text = string.Empty;
		titleValue_g.Text = string.Empty;

		int soulLimit = Singleton<DefinesTableAccessor>.Instance.getSoulLimit();
		Hashtable hashSoul = ha.getHash("souls");
		// Each colour key must hold a double or the unboxing cast throws. Values pad to five
		// digits, so 300 against a limit of 9999 gives "  300", the slash, then " 9999".
		redSoulValue_g.Text = string.Format("{0,5:D}{1}{2,5:D}", (int)(double)hashSoul["red"], slash, soulLimit);
		blueSoulValue_g.Text = string.Format("{0,5:D}{1}{2,5:D}", (int)(double)hashSoul["blue"], slash, soulLimit);
		purpleSoulValue_g.Text = string.Format("{0,5:D}{1}{2,5:D}",(int)(double)hashSoul["purple"], slash, soulLimit);
		yellowSoulValue_g.Text = string.Format("{0,5:D}{1}{2,5:D}", (int)(double)hashSoul["yellow"], slash, soulLimit);
		greenSoulValue_g.Text = string.Format("{0,5:D}{1}{2,5:D}", (int)(double)hashSoul["green"], slash, soulLimit);
		blackSoulValue_g.Text = string.Format("{0,5:D}{1}{2,5:D}", (int)(double)hashSoul["black"], slash, soulLimit);
		whiteSoulValue_g.Text = string.Format("{0,5:D}{1}{2,5:D}", (int)(double)hashSoul["white"], slash, soulLimit);

		// The friend maximum comes from the level table for the level just read.
		int maxFriend_ = Singleton<PlayerLevelTableAccessor>.Instance.getMaxFriend(level_);
		friendValue_g.Text = ha.getInt("friendCount") + mta.getMessage("MYPAGE_MSG_RANKING_PEOPLE_EXT") + " " + mta.getMessage("SYSTEM_MSG_SLASH") + " " + maxFriend_.ToString() + mta.getMessage("MYPAGE_MSG_RANKING_PEOPLE_EXT");
		guild_g.Text = string.Empty;
		guildValue_g.Text = string.Empty;

		// 自己紹介
		Hashtable systemMessage = ha.getHash("selfIntroduction");
		// The self-introduction table must contain message and a habits table with keys "0", "1"
		// and "2".
		selfIntroductionValue_g.text = systemMessage["message"].ToString();
		Hashtable habits = (Hashtable)systemMessage["habits"];
		setTendency(tendency1Value_g, (string)habits["0"]);
		setTendency(tendency2Value_g, (string)habits["1"]);
		setTendency(tendency3Value_g, (string)habits["2"]);

		// The backup is taken from the same raw ids, including any "none", so that getTendency can
		// seed the edit window.
		bkupTendencyData(systemMessage["message"].ToString(),
		                 (string)habits["0"],(string)habits["1"],(string)habits["2"]);
	}

	/// <summary>
	/// 自己紹介ポイントの表示。
	/// </summary>
	/// <param name="sp">スプライト。</param>
	/// <param name="id">ID。</param>
	private void setTendency(SpriteText sp, string id)
	{
		// A slot holding none is displayed as a fixed habit id, while the backup still records
		// none for it.
		if(id == "none")
			id = "habit0000101";
		// The text takes two lookups: habit id to message id, then message id to text.
		string messageId = Singleton<HabitTableAccessor>.Instance.getName(id);
		sp.Text = Singleton<MessageTableAccessor>.Instance.getMessage(messageId);
	}

	/// <summary>
	/// プレイヤー情報表示。
	/// </summary>
	/// <param name="name">将官名。</param>
	/// <param name="level">将官レベル。</param>
	private void initPlayer(string name, int level)
	{
		// The TextMesh copy of the introduction stays hidden; mypageProfileArea4.sync still reads
		// its text.
		selfIntroductionValue_g.gameObject.active = false;

		// The first call swaps the TextMesh name for a system-font replacer and drops the TextMesh
		// reference. Later calls, such as from Update, reuse the replacer.
		if (SysfontPlayerName_ == null) {
			// 既存テキスト情報を削除
			GUISysfontReplacer.destroyTextMesh(playerName_g.gameObject);

			// 置換作成
        	SysfontPlayerName_ = new GUISysfontReplacer(playerName_g.gameObject, true);
			playerName_g = null; // もう使用しないので。
		}

		// テキスト描画開始
		Transform trans = SysfontPlayerName_.fontObject().transform;
		// The drawing area starts at the font object's current local position and spans 264 by 32,
		// at that object's z depth.
		SysfontPlayerName_.startSysfont(
			new Rect(
				trans.localPosition.x,
				trans.localPosition.y,
				264,
				32
			),	trans.localPosition.z,
			24,
			Color.white,
			SysFontText.PivotAlignment.LEFT_TOP,
			false
		);

		SysfontPlayerName_.updateSysfont(name);

		playerLevelValue_g.Text = Singleton<MessageTableAccessor>.Instance.getMessage("MYPAGE_MSG_DESC_PLAYERLEVEL") + level.ToString();
	}

	/// <summary>
	/// 国属性、国名の表示。
	/// </summary>
	/// <param name="countryId">国ID。</param>
	private void setCountry(string countryId)
	{
		CountrySettingAccessor csat = Singleton<CountrySettingAccessor>.Instance;

		// The country id yields the old and new country names, shown as "old (new)", and the
		// attribute.
		string oldCountryName = csat.getOldCountryName(countryId);
		string newCountryName = csat.getNewCountryName(countryId);
		attributeId_ = Singleton<CountrySettingAccessor>.Instance.getAttribute(countryId);
		// The attribute selects both the text and the icon frame; an attribute of oni, for
		// example, gives the key MYPAGE_MSG_ONI.
		string nationTextId = "MYPAGE_MSG_" + attributeId_.ToUpper();

		MessageTableAccessor mta = Singleton<MessageTableAccessor>.Instance;
		attributeValue_g.Text = mta.getMessage(nationTextId);

		switch (attributeId_.ToUpper()){
		case "HUMAN": 		attributeIcon_g.PlayAnim(0); break;
		case "ONI": 	attributeIcon_g.PlayAnim(1); break;
		case "EVIL": 	attributeIcon_g.PlayAnim(2); break;
		}

		nationValue_g.Text = mta.getMessage(oldCountryName) + " (" + mta.getMessage(newCountryName) + ")";
	}

	/// <summary>
	/// ポイント。
	/// </summary>
	/// <param name="hash">ポイント情報。</param>
	/// <param name="text">表示テキスト。</param>
	private void setPoint(Hashtable hash, SpriteText text)
	{
		HashAccessor ha = new HashAccessor(hash);

		// Only maxPoint is shown from each point table.
		text.Text = ha.getInt("maxPoint").ToString();
	}


	/// <summary>
	/// 自己紹介更新。
	/// </summary>
	/// <param name="hash">自己紹介情報。</param>
	public override void update(Hashtable hash)
	{
		// The edit result uses text and keys "0" to "2", unlike the message, key and value layout
		// that getTendency produces.
		string msg = (string)hash["text"];
		selfIntroductionValue_g.text = msg;
		string[] id = new string[3];
		setTendency(tendency1Value_g, (string)hash["0"]);
		setTendency(tendency2Value_g, (string)hash["1"]);
		setTendency(tendency3Value_g, (string)hash["2"]);

		// シーン遷移時用に情報を保管してあげる
		UserStatus us = Singleton<UserStatus>.Instance;
		us.MyProfileComment = msg;

		// history.で戻ってきたときの情報を生成
		bkupTendencyData(msg,(string)hash["0"],(string)hash["1"],(string)hash["2"]);

		// 再表示時に編集内容が残るよう、保持しているプロフィールにも反映する
		if (hash_ != null && hash_.ContainsKey("selfIntroduction")) {
			// This is skipped before the first load. The habits entry is replaced by a new table
			// rather than edited in place.
			Hashtable selfIntroduction = (Hashtable)hash_["selfIntroduction"];
			selfIntroduction["message"] = msg;
			Hashtable habits = new Hashtable();
			habits["0"] = (string)hash["0"];
			habits["1"] = (string)hash["1"];
			habits["2"] = (string)hash["2"];
			selfIntroduction["habits"] = habits;
		}
	}

	/// <summary>
	/// 自己紹介を受け取った際にバックアップを取っておく。
	/// </summary>
	/// <param name="msg">自己紹介文</param>
	/// <param name="leftHabitId">自己紹介左</param>
	/// <param name="middleHabitId">自己紹介真ん中</param>
	/// <param name="rightHabitId">自己紹介右</param>
	private void bkupTendencyData(string msg,string leftHabitId,string middleHabitId,string rightHabitId)
	{
		HabitTableAccessor hta = Singleton<HabitTableAccessor>.Instance;
		message_ = msg;
		key1_ = hta.getCategory(leftHabitId).GetHashCode();	//enumで渡すと日本語になるのでHashCodeを渡してやる
		key2_ = hta.getCategory(middleHabitId).GetHashCode();	//enumで渡すと日本語になるのでHashCodeを渡してやる
		key3_ = hta.getCategory(rightHabitId).GetHashCode();	//enumで渡すと日本語になるのでHashCodeを渡してやる
		// The value index is the number from the ninth character onward, minus one, divided by 100
		// with integer division. Text 0205 there gives (205 - 1) / 100 = 2, and none gives 0. An
		// id shorter than nine characters, or not numeric from there on, throws.
		value1_ = (leftHabitId=="none")?0:(int.Parse(leftHabitId.Substring(8))-1)/100;
		value2_ = (middleHabitId=="none")?0:(int.Parse(middleHabitId.Substring(8))-1)/100;
		value3_ = (rightHabitId=="none")?0:(int.Parse(rightHabitId.Substring(8))-1)/100;
	}

	/// <summary>
	/// 履歴でバックアップを取ったものを渡してあげる
	/// </summary>
	/// <returns>自己紹介のバックアップ</returns>
	public Hashtable getTendency()
	{
		// A new table is built on each call, so the edit window cannot change the backup through
		// it; the values are those last recorded by init or update.
		Hashtable hash = new Hashtable();
		hash.Add("message", message_);
		hash.Add("key1", key1_);
		hash.Add("key2", key2_);
		hash.Add("key3", key3_);
		hash.Add("value1", value1_);
		hash.Add("value2", value2_);
		hash.Add("value3", value3_);
		return hash;
	}
}
