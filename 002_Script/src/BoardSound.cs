/*
 * Plays board sound effects and background music through the shared SoundPlayer. SE values index
 * the SEId_ table, and the music track is chosen by the player's ethnic type.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardSound
{
    private SoundPlayer soundplayer_;

    private static readonly string[] SEId_
        = new string[(int)SE.Num]
        {
            "se005",
            "se077",
            "se078",
            "se079"
        };

    // 種族ごとのBGM
    private static readonly Dictionary<EthnicType, string> bgmTable
        = new Dictionary<EthnicType, string>()
        {
            { EthnicType.Human, "music_map_hum" },
            { EthnicType.Oni,   "music_map_oni" },
            { EthnicType.Evil,  "music_map_gen" },
        };

    /// <summary>
    /// The order must match SEId_, which is indexed by the enum value.
    /// </summary>
    public enum SE
    {
        Default = 0,  // 書き込み
        moji_nyuryoku, // 必須テキストボックスで文字入力
        cancel,     // 「テキスト入力キャンセル」ボタンを押したとき        
        ok_a,       // 必須テキストボックスでなく文字入力したとき・その他の決定時
        
        Num
    };

    public BoardSound()
    {
        soundplayer_ = ServiceLocator<SoundPlayer>.Instance;
    }

    // SE再生
    public int sePlay(SE code)
    {
        // Codes at or past Num are ignored; the return value is always 0.
        if (code < SE.Num)
        {
            soundplayer_.sePlay(SEId_[(int)code]);
        }
        
        return 0;
    }

    // BGM再生
    public void startBgm()
    {
        // An ethnic type missing from bgmTable makes the Dictionary indexer throw
        // KeyNotFoundException.
        string bgmFileName  = bgmTable[BoardBody.PlayerEthnicId];
        soundplayer_.bgmPlayStream(bgmFileName, 0.0f);
    }
    
    public void stopBgm()
    {
        soundplayer_.bgmStopWWW(0.0f);
    }
    
    public void update()
    {
    }

};
