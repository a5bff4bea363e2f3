/*
 * Holds the political deck of each map as parsed from server hashtables and answers per-slot
 * queries. deckList_ keeps one Hashtable per map index, keyed by slot string and holding
 * CharaData, and totalInt_ keeps each map's total intelligence. update rebuilds every map's deck.
 * updateWaterBorneTrade replaces only deck 2 and carries its slot "4" over from the deck it
 * replaces. Getters go through get and return 0 or null for an out-of-range index, a missing slot
 * or a disabled entry.
 */
using UnityEngine;
using System.Collections;

public class PoliticDeckTableAccessor
{
	ArrayList deckList_;
	int[] totalInt_;
	/// <summary>
	/// Becomes true once update or updateWaterBorneTrade has run.
	/// </summary>
	public bool isReady_;

	//-----------------------データ一覧-----------------------
	private class CharaData
	{
		// 暫定対応：ここにあるデータは、ゲーム内で共通とし、マップ攻略ユーザー保存データには保存していない。
		// 次に、優先順位高めの作業時間がとれたときに、このへんの構造を変更して、実装に合わせる。
		public bool isEnable_;
		public int intelligence_;
		public string baseId_;
		public int grade_;
		public string voiceId_;
		public CharaData() {
		}
		private void init() {
			isEnable_ = false;
			intelligence_ = 0;
			baseId_ = null;
			grade_ = 1;
			voiceId_ = null;
		}
		/// <summary>
		/// Numbers arrive boxed as double, hence the (int)(double) casts, which truncate; for
		/// example, int 12.0 with intAdd 3.0 gives intelligence 15. Missing keys keep their init
		/// values, so grade falls back to 1.
		/// </summary>
		public void setup( Hashtable paramHash ) {
			init();	// 初期化
			// A null or empty hash leaves isEnable_ false, which the getters treat as an unset
			// slot.
			if( paramHash == null || paramHash.Count == 0 ) {
				return;
			}
			isEnable_ = true;
			if( paramHash.ContainsKey( "int" ) ) {
				intelligence_ = (int)(double)paramHash["int"];
			}
			if( paramHash.ContainsKey( "intAdd" ) ) {
				intelligence_ += (int)(double)paramHash["intAdd"];
			}
			if( paramHash.ContainsKey( "baseId" ) ) {
				baseId_ = (string)paramHash["baseId"];
			}
			if( paramHash.ContainsKey( "grade" ) ) {
				grade_ = (int)(double)paramHash["grade"];
			}
			if( paramHash.ContainsKey( "voice" ) ) {
				voiceId_ = (string)paramHash["voice"];
			}
		}
	}

	//-----------------------public method-------------------

	// constructor
	public PoliticDeckTableAccessor () {
		deckList_ = new ArrayList();
		totalInt_ = new int[ UserStatus.defaultMapCount_g ];
		for( int i = 0; i < UserStatus.defaultMapCount_g; i++ ) {
			// Each map starts with an empty deck, so get finds a Hashtable and returns null for
			// any key.
			deckList_.Add( new Hashtable() );
			totalInt_[i] = 0;
		}
		isReady_ = false;
	}

	// destructor
	~PoliticDeckTableAccessor() {
		deckList_.Clear();
		deckList_ = null;
	}

	// updater
	public void update( Hashtable hash ) {
		if( hash == null ) {
			return;
		}
		for( int i = 0; i < UserStatus.defaultMapCount_g; i++ ) {
			Hashtable mapHash = (Hashtable)hash[i.ToString()];
			// ハッシュが有効か？（存在してるか？）
			if( mapHash == null ) {
				continue;
			}
			// PoliticDeckを取得しに行く
			Hashtable politicDeckHash = (Hashtable)mapHash["politicDeck"];
			totalInt_[i] = (int)(double)mapHash["totalIntelligence"];
			// ハッシュが有効か？（存在してるか？）
			if( politicDeckHash == null || totalInt_[i] == 0 ) {
				// A missing deck or a zero total skips the map and leaves its previous deck in
				// place, while totalInt_ already holds the new value.
				continue;
			}
			// データ整理
			Hashtable tmpDeck = new Hashtable();
			foreach( DictionaryEntry entry in politicDeckHash ) {
				string key = (string)entry.Key;
				Hashtable value = (Hashtable)entry.Value;
				// ハッシュが無効か？（設置されてないか？）
				if( value.Count == 0 ) {
					// Empty slot hashes are dropped, so those slots are absent from the deck.
					continue;
				}
				//データを設定
				CharaData newData = new CharaData();
				newData.setup( (Hashtable)politicDeckHash[key] );
				tmpDeck.Add( key, newData );
			}
			// 格納
			deckList_[i] = tmpDeck;
		}
		isReady_ = true;
	}
	public void updateWaterBorneTrade( Hashtable hash ) {
		int deckIndex = 2;
		int targetDeckIndex = 4;
		Hashtable deckHash = (Hashtable)hash["deck"];
		Hashtable tmpDeck = new Hashtable();
		// Only slots "0" to "3" come from the new hash; slot "4" is filled from the old deck
		// below.
		for( int i = 0; i < 4; i++ ) {
			string key = i.ToString();
			if( !deckHash.ContainsKey( key ) || deckHash.Count == 0 ) {
				continue;
			}
			// 共通処理しました 2013/07/18
			CharaData newData = new CharaData();
			newData.setup( (Hashtable)deckHash[key] );
			tmpDeck.Add( key, newData );
		}
		// targetDeckIndex のキャラクターを deckIndex の 5 番目(index=4)として扱うよ
		CharaData other = get( deckIndex, targetDeckIndex.ToString() );
		// other was read from deck 2 before the replacement below. If that deck had no slot "4",
		// null is stored here and the getters treat the slot as unset.
		tmpDeck.Add( targetDeckIndex.ToString(), other );
		// 格納
		deckList_[deckIndex] = tmpDeck;
		
		isReady_ = true;
	}
	
	//-----------------------get get get-----------------
	private CharaData get( int deckIndex, string key ) {
		if( deckIndex < 0 || deckIndex >= UserStatus.defaultMapCount_g || key == null ) {
			return null;
		}
		Hashtable hash = (Hashtable)deckList_[deckIndex];
		if( !hash.ContainsKey( key ) ) {
			return null;
		}
		return (CharaData)hash[key];
	}
	private bool isEnable( Hashtable param) {
		bool ret = false;
		if( param.Count != 0 ) {
			ret = true;
		}
		return ret;
	}

	// 設置していない場合は false が返り
	//		設置している場合は true が返る 戻る
	public bool isEnable( int deckIndex, string key ) {
		CharaData target = get( deckIndex, key );
		if( target == null ) {
			return false;
		}
		return target.isEnable_;
	}
	public int getParamInt( int deckIndex, string key ) {
		CharaData target = get( deckIndex, key );
		if( target == null || !target.isEnable_ ) {
			return 0;
		}
		return target.intelligence_;
	}
	public int calcParamIntAll( int deckIndex ) {
		// すでに計算済みのデータを返すよ
		if( deckIndex < 0 || deckIndex >= UserStatus.defaultMapCount_g ) {
			return 0;
		}
		return totalInt_[deckIndex];
	}
	public string getBaseId( int deckIndex, string key ) {
		CharaData target = get( deckIndex, key );
		if( target == null || !target.isEnable_ ) {
			return null;
		}
		return target.baseId_;
	}
	public int getGrade( int deckIndex, string key ) {
		CharaData target = get( deckIndex, key );
		if( target == null || !target.isEnable_ ) {
			return 0;
		}
		return target.grade_;
	}
	public string getName( int deckIndex, string key ) {
		CharacterTableAccessor sheet = Singleton<CharacterTableAccessor>.Instance;
		string baseId = getBaseId( deckIndex, key );
		// An empty base id is treated the same as an unset slot.
		if( baseId == null || string.Empty == baseId ) {
			return null;
		}

		return sheet.getName( baseId );
	}
	public string getImageName( int deckIndex, string key ) {
		CharacterTableAccessor sheet = Singleton<CharacterTableAccessor>.Instance;
		CharaData target = get( deckIndex, key );
		if( target == null || !target.isEnable_ ) {
			return null;
		}
		string baseId = target.baseId_;
		// 以下、PoliticDeckDisplay.updateItemを参考に
		float grade = target.grade_;
		// Grade 1 gives 1.0, so image grade 01; grade 4 gives 2.5, which truncates to 02; grade 10
		// gives 5.5, which is clamped to 05. For grade 4, the result is the sheet's image name
		// followed by "_02_3_01", with every "chara" then replaced by "cch".
		grade = Mathf.Clamp( grade * 0.5f + 0.5f, 1f, 5f );	// うん、おまじない
		// BaseId:Grade:Gring:Version:Urashiki にブレークダウンするようにする。
		string imageName = sheet.getImageName( baseId ) + "_" + ( (int)grade ).ToString( "D2" ) + "_" +3 + "_" + "01";
		// ここでは base(まだ回転の向きを決めない画像) を取得したいので "chara" になっているのを "cch" に置き換えるよ
		return imageName.Replace( "chara", "cch" );
	}
	public string getVoiceId( int deckIndex, string key ) {
		CharaData target = get( deckIndex, key );
		if( target == null || !target.isEnable_ ) {
			return null;
		}
		return target.voiceId_;
	}
}
