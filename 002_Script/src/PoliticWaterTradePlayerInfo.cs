/*
 * Builds a profile panel for one player: a name label drawn by GUISysfontReplacer, an intelligence
 * value and a character image. The data comes either from the user's own deck through
 * startupMyProfile or from a Hashtable given to the public startup. Both paths end in the private
 * startup, which shows "----" when no character id is known and otherwise loads the image and
 * fills the texts.
 */
using System.Collections;
using UnityEngine;

public class PoliticWaterTradePlayerInfo : MonoBehaviour
{
	const int fieldWidth_g = 140;
	const int fieldHeight_g = 20;

	// 文字列表示用コントローラー。
	GUISysfontReplacer SysfontName_;

	public SpriteText statusInfo_;
	public SpriteText spriteText_;

	// キャラ画像。親となるオブジェクトにて参照を保持。アクセスしやすいように。
	AsyncLoadSprite	sprite_;

	/** プレイヤーデータ。 */
	string	playerId_;
	string	name_;
	string	charaId_;
	int		charaGrade_;
	int		intelligence_;

	GameObject				characterRootResource_;

	private void OnDestroy()
	{
	}

	/**
	 * 初期設定。
	 */
	public bool setup(WindowController.WindowParameter parameter)
	{
		// 情報を入手できなかった。
		return false;
	}

	/**
	 * 初期化。
	 */
	private void init()
	{
		playerId_		= null;
		name_			= null;
		charaId_		= null;
		charaGrade_		= 0;
		intelligence_	= 0;
	}

	/**
	 * 開始。
	 */
	private void startup()
	{
		// The replacer is created once and reused when startup runs again.
		if (SysfontName_ == null) {
			SysfontName_ = new GUISysfontReplacer(gameObject, false);
		}

		// SpriteTextの代わりに文字列用オブジェクトを作成。
		SysfontName_.startSysfont(new Rect(0, 0, fieldWidth_g, fieldHeight_g),
								  -1, // 全画面。
								  14, Color.white, SysFontText.PivotAlignment.LEFT_CENTER, true);
		SysfontName_.fontObject().transform.localPosition = new Vector3(-62, 140, -1);

		if (charaId_ == null) {
			// プロフィール未取得。
			sprite_ = null;

			SysfontName_.updateSysfont("----");

			spriteText_.Text= "----";

		} else {
			// 開始時点で得ているデータの状況を調べる。
			CharacterTableAccessor	characterTable	= Singleton<CharacterTableAccessor>.Instance;

			string	charaAssetName = characterTable.getAssetName(charaId_, charaGrade_);
			string charaSpriteImage = characterTable.getImageName(
					charaId_,
					charaGrade_,
					"_1_02"
			);

			// キャラ位置用のレンダリングテクスチャ参照。
			characterRootResource_ = SceneResources.load<GameObject>("reincarnationRenderTexS");

			// 画像読み込み
			sprite_ = gameObject.AddComponent<AsyncLoadSprite>();
			// The callback runs after the image loads, when the texture size is known and the
			// render prefab can be placed.
			sprite_.load(charaAssetName, charaSpriteImage, () => {
				// サイズが分かるようになったので、そのタイミングで
				Texture2D tex = (renderer.material.mainTexture as Texture2D);
				if (null != tex) {
					// The prefab starts offset by half the texture size, e.g. a 256x128 texture
					// gives (-128, 64, 0), then is reparented under sprite_ at a fixed local
					// position.
					GameObject character = Instantiate(
						characterRootResource_,
						new Vector3((float)-(tex.width >> 1), (float)(tex.height >> 1), 0f),
						Quaternion.identity
					) as GameObject;
					character.GetComponent<SimpleSprite>().Hide(true);

					PackedSprite reinCount = character.GetComponentInChildren<PackedSprite>();
					if (null != reinCount) {
						// The reincarnation mark is shown only when the grade maps to a positive
						// reincarnation count.
						Compatibility.setActive(reinCount.gameObject, (CharacterStatus.toReincarnationCount(charaGrade_) > 0));
					}

					character.transform.parent = sprite_.transform;
					character.transform.localPosition =
						new Vector3(-64, 128, -1);
				}
			});

			// プレイヤー知力。
			PoliticMessageTableAccessor	errantryMessageTable	= Singleton<PoliticMessageTableAccessor>.Instance;

			SysfontName_.updateSysfont(name_);
			statusInfo_.Text = errantryMessageTable.getMessage("POLITIC_MSG_INFO_INTELLIGENCE");
			spriteText_.Text= intelligence_.ToString();
		}
	}

	public void startupMyProfile()
	{
		PoliticDeckTableAccessor	deckTable		= Singleton<PoliticDeckTableAccessor>.Instance;
		UserStatus					userStatus		= Singleton<UserStatus>.Instance;

		name_			= userStatus.Entry.userName_;
		// Base id, grade and intelligence all come from the same fixed deck table arguments.
		charaId_		= deckTable.getBaseId	(2, "4");
		charaGrade_		= deckTable.getGrade	(2, "4");
		intelligence_	= deckTable.getParamInt(2, "4");

		startup();
	}

	/**
	 * 開始
	 */
	public void startup(int index, string playerId, Hashtable parameter)
	{
		// A null for either argument clears all cached data, so the panel shows placeholders.
		if (playerId == null || parameter == null) {
			// プロフィール未取得。
			init();

		} else {
			// 取得。
			playerId_ = playerId;
			name_ = (string)parameter["username"];

			Hashtable chara = (Hashtable)parameter["character"];
			charaId_		= (string)chara["baseId"];
			charaGrade_		= (int)(double)chara["grade"];
			// Numbers arrive as boxed doubles; the shown intelligence is base plus bonus, e.g.
			// 30.0 and 5.0 give 35.
			intelligence_	= (int)(double)chara["int"]
							+ (int)(double)chara["intAdd"];
		}

		startup();
	}


	/// <summary>
	/// These getters return what the last startup call cached: null or 0 until then.
	/// </summary>
	public string PlayerId
	{
		get {
			return playerId_;
		}
	}


	public string PlayerName
	{
		get {
			return name_;
		}
	}

	public string CharaId
	{
		get {
			return charaId_;
		}
	}

	public int CharaGrade
	{
		get {
			return charaGrade_;
		}
	}

	public int CharaIntelligence
	{
		get {
			return intelligence_;
		}
	}
}
