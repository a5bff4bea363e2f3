/*
 * Reads character data from the character table by key. Names and texts come from the items table
 * after the character key is mapped to an item id. Image and asset names combine the row's images
 * value, a two-digit grade from CharacterStatus.toReincarnationGrade and a type suffix from the
 * constants here. Depending on the getter, a missing row gives -1, an empty string, null, HUM or
 * UNKNOWN.
 */
using System;
using System.Collections;

public class CharacterTableAccessor : TableAccessorCore
{
	private const string tableFilename_g = "character.json";

	/// <summary>
	/// getAttribute maps the table strings human, oni and evil onto these values.
	/// </summary>
	public enum AttributeType
	{
		HUM = 0,
		ONI,
		GENMA
	}

	public enum SexType
	{
		MALE = 0,
		FEMALE,
		UNKNOWN
	}

	// 各画像タイプ名.
	public const string imageType_Avatar_g = "_1_01";
	public const string imageType_CardSmall_g = "_1_02";
	public const string imageType_CardLarge_g = "_1_03";
	public const string imageType_DeckMat_g = "_1_05";
	public const string imageType_BustUp_g = "_3_01";
	public const string imageType_CharacterName_g = "_5_01";
	
	public CharacterTableAccessor() {
		setup();
	}

	public void setup() {
		reset( tableFilename_g, "character" );
	}

	/// <summary>
	/// Name, flavor text and reading all come from the items table; a key with no matching item id
	/// gives an empty string.
	/// </summary>
	public string getName( string key ) {
		// キャラクター.
		string itemKey = Singleton<ItemsTableAccessor>.Instance.getChara2ItemId( key );
		if( itemKey == null ) {
			return string.Empty;
		}
		return Singleton<ItemsTableAccessor> .Instance.getName( itemKey );
	}

	public string getFlavorText( string key ) {
		// キャラクター.
		string itemKey = Singleton<ItemsTableAccessor>.Instance.getChara2ItemId( key );
		if( itemKey == null ) {
			return string.Empty;
		}
		return Singleton<ItemsTableAccessor> .Instance.getDesc( itemKey );
	}

	public string getKanaName( string key ) {
		// キャラクター.
		string itemKey = Singleton<ItemsTableAccessor>.Instance.getChara2ItemId( key );
		if( itemKey == null ) {
			return string.Empty;
		}
		return Singleton<ItemsTableAccessor> .Instance.getYomi( itemKey );
	}

	public int getCharacterCode( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return -1;
		}
		return ( int )( Double )returnValue[ "characterCode" ];
	}

	// レアリティ.
	public string getRarity( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return string.Empty;
		}
		return ( string )returnValue[ "rarity" ];
	}

	/// <summary>
	/// Returns the raw attribute text, or null when the row is missing; getAttribute relies on that
	/// null.
	/// </summary>
	public string getAttributeString( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return null;
		}
		return returnValue[ "attribute" ].ToString();
	}

	// 属性.
	public AttributeType getAttribute( string key ) {
		// 内容の取得.
		string value = getAttributeString( key );
		// A missing row defaults to HUM.
		if( value == null ) {
			return AttributeType.HUM;
		}
		
		// 変換のテーブル.
		Hashtable convertTable = new Hashtable{
			{ "human", AttributeType.HUM },
			{ "evil", AttributeType.GENMA },
			{ "oni", AttributeType.ONI },
		};
		
		// A value other than human, evil or oni gives null from the table, and unboxing null to
		// the enum throws.
		return ( AttributeType )convertTable[ value ];
	}

	// 画像名(type: _1_01=アバター, _1_02=カード小, _1_03=カード大, _3_01=大, _5_01=武将名)
	public string getImageName( string key, int grade, string imageType ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return string.Empty;
		}
		
		string value = returnValue[ "images" ].ToString();
		// Example: images chara012 with reincarnation grade 3 and type _1_01 gives
		// chara012_03_1_01.
		value = value + "_" + CharacterStatus.toReincarnationGrade( grade ).ToString( "D2" );
		value = value + imageType;

		return value;
	}

	// デフォルト（武将名）の画像名を取得
	public string getImageName( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return string.Empty;
		}

		return returnValue[ "images" ].ToString();
	}

	/// <summary>
	/// ASSET名(カットイン用の画像を取得)
	/// </summary>
	public string getImageAssetName(string baseName, int grade, string imageType) {

		// 画像は (格 + 1) / 2 の番号でしか存在していない.
		float c = UnityEngine.Mathf.Clamp( CharacterStatus.toReincarnationGrade( grade ) * 0.5f + 0.5f, 1, 5 );
		// Truncating c gives (g + 1) / 2 in integer terms, kept between 1 and 5, so reincarnation
		// grades 3 and 4 give 02 and grade 10 gives 05. baseName is looked up as a table key, and
		// every chara in the result becomes cch.
		string name = getImageName( baseName ) + "_" + ( ( int )c ).ToString( "D2" ) + imageType;
		return name.Replace( "chara", "cch" );
	}

	/// <summary>
	/// Assetの名前を取得
	/// </summary>
	public string getAssetName( string key, int grade ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return string.Empty;
		}
		
		// Builds the same name as the grade image name but without a type suffix, then hands it to
		// AssetPathConverter.convertUnity3dUrl.
		string value = returnValue[ "images" ].ToString();
		value = value + "_" + CharacterStatus.toReincarnationGrade( grade ).ToString( "D2" );

		return AssetPathConverter.convertUnity3dUrl( value );
	}

	// 性別.
	public SexType getGender( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return SexType.UNKNOWN;
		}
		Hashtable convertTable = new Hashtable{
			{ "female", SexType.FEMALE },
			{ "male", SexType.MALE },
			{ "unknown", SexType.UNKNOWN },
		};
		
		// A missing row gives UNKNOWN; a sex value other than female, male or unknown makes the
		// unboxing cast throw.
		return ( SexType )convertTable[ returnValue[ "sex" ].ToString() ];
	}

	// 攻撃.
	public string getAttack( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return string.Empty;
		}
		// Stats come back as text taken from the row, not as numbers.
		return returnValue[ "atk" ].ToString();
	}

	// 守備.
	public string getDefence( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return string.Empty;
		}
		return returnValue[ "def" ].ToString();
	}

	// 知力.
	public string getIntel( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return string.Empty;
		}
		return returnValue[ "int" ].ToString();
	}

	// 音声.
	public string getDefaultVoice( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return string.Empty;
		}
		return returnValue[ "voice" ].ToString();
	}

	// 作画.
	public string getArtistName( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return string.Empty;
		}
		return returnValue[ "artists" ].ToString();
	}

	// 隊種.
	public string getTroopClass( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return string.Empty;
		}
		return returnValue[ "troopClass" ].ToString();
	}

	// ユニット素材取得ポイント.
	public int getMaterialPoint( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return -1;
		}
		return ( int )( Double )returnValue[ "materialPoint" ];
	}

	// ソートに使うid
	public int getSortId( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return -1;
		}
		// sortNo and yomiSortNo supply the ordinary and kana sort keys; either gives -1 for a
		// missing row.
		return ( int )( Double )returnValue[ "sortNo" ];
	}

	// カタカナソートに使うid
	public int getKanaSortId( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return -1;
		}
		return ( int )( Double )returnValue[ "yomiSortNo" ];
	}

	// 拡張パック
	public string getExpansion( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return string.Empty;
		}
		return returnValue[ "expansion" ].ToString();
	}

	public int getCharacterNum( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return -1;
		}
		return ( int )( Double )returnValue[ "characterNum" ];
	}

	public string getBornCountry( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return string.Empty;
		}
		return returnValue[ "bornCountry" ].ToString();
	}

	// 武将の売却価格を取得
	public int getSalePrice( string key ) {
		Hashtable returnValue = @get( key );
		if( returnValue == null ) {
			return -1;
		}
		
		return ( int )( Double )returnValue[ "sellPrice" ];
	}

	// 主君へ納品する際の納品値.
	public int getDeliveryPrice( string key ) {
		Hashtable returnValue = @get( key );
		if ( returnValue == null ) {
			return -1;
		}

		return ( int )( Double )returnValue[ "dedication" ];
	}

	// 主君名の一族名Msgを取得
	public string getMastersFamilyMsgId( string key ) {
		Hashtable returnValue = @get( key );
		if ( returnValue == null ) {
			return string.Empty;
		}

		return returnValue[ "dominusName" ].ToString();
	}

	// 主君の一族IDを取得
	public int getMastersFamilyId( string key ) {
		Hashtable returnValue = @get( key );
		if ( returnValue == null ) {
			return -1;
		}

		return ( int )( Double )returnValue[ "dominusId" ];
	}
}
