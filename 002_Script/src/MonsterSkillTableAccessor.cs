/*
 * Loads monster skill rows from monsterSkill.json and derives image names, asset names and the
 * effect category from them. Each image name starts from the row's "images" field. The sized
 * variant appends a suffix, and the asset name lowercases it before AssetPathConverter builds the
 * asset URL.
 */
using UnityEngine;

using System.Collections;

/// <summary>
///	スキルデータ
/// </summary>
public class MonsterSkillTableAccessor : TableAccessorCore
{
    //	リソースファイル名
    private const string tableFilename_g = "monsterSkill.json";

    //	コンストラクタ
    public MonsterSkillTableAccessor()
    {
        setup();
    }

    /// <summary>
    ///	スキルデータ初期化
    ///	 ゲーム起動時に一回呼び出す
    /// </summary>
    public void setup()
    {
        reset( tableFilename_g, "monsterSkill" );
    }

    public string getImages( string key, SkillTableAccessor.ImageType type )
    {
        string assetName = getImages( key );
        if ( string.Empty == assetName )
        {
            return string.Empty;
        }

        // Large adds "_L" and any other type "_S", so "fire" becomes "fire_L" or "fire_S".
        string imageTypeSuffix = ( type == SkillTableAccessor.ImageType.Large ) ? "_L" : "_S";
        return assetName + imageTypeSuffix;
    }

    public string getImages( string key )
    {
        Hashtable data = get( key );
        if ( data == null )
        {
            return string.Empty;
        }

        return (string)data[ "images" ];
    }

    public string getAssetName( string key )
    {
        string assetName = getImages( key );
        if ( string.Empty == assetName )
        {
            return string.Empty;
        }

        // Lowercasing comes before conversion, so "Fire" and "fire" yield the same URL.
        assetName = assetName.ToLower();
        return AssetPathConverter.convertUnity3dUrl( assetName );
    }

    public string getEffectCategory( string key )
    {
        Hashtable data = get( key );
        if ( data == null )
        {
            // A key with no row falls back to category "1" rather than an empty string.
            return "1"; // 攻撃技
        }

        return data[ "effectCategory" ].ToString();
    }
}
