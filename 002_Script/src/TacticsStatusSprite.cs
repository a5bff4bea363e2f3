/*
 * Fills the labels for one tactic from a TacticsStatus and a TacticsTableAccessor. The timing,
 * target and category values are mapped to message keys through fixed dictionaries and then
 * resolved through the message table. The name and description come straight from the accessor.
 * The rarity string picks the animation played on the optional rarity sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class TacticsStatusSprite : MonoBehaviour {

    public SpriteText nameSprite_;
    public SpriteText timingSprite_;
    public SpriteText targetSprite_;
    public SpriteText descSprite_;
    public SpriteText haveSprite_;
    public SpriteText typeSprite_;

    public PackedSprite raritySprite_;
    /// <summary>
    /// Maps a rarity string to an animation name; a status.Rarity outside these five keys makes the
    /// lookup in setTacticsStatusSprite throw KeyNotFoundException.
    /// </summary>
    public Dictionary<string, string> rarity = new Dictionary<string, string>()
    {
        {"C","ui4_020_104_1"},
        {"B","ui4_020_105_1"},
        {"A","ui4_020_106_1"},
        {"S","ui4_020_107_1"},
        {"SS","ui4_020_108_1"}
    };

    /// <summary>
    /// Only battle and round are mapped; any other timing value throws on lookup.
    /// </summary>
    Dictionary<TacticsTableAccessor.Timing, string> timimg = new Dictionary<TacticsTableAccessor.Timing, string>()
    {
        { TacticsTableAccessor.Timing.battle, "DECK_TACTICS_TIMING_BATTLE"},
        { TacticsTableAccessor.Timing.round, "DECK_TACTICS_TIMING_ROUND"},
    };

    /// <summary>
    /// Each target value needs an entry here, and none also gets a message.
    /// </summary>
    Dictionary<TacticsTableAccessor.Target, string> target = new Dictionary<TacticsTableAccessor.Target, string>()
    {
        { TacticsTableAccessor.Target.enemy, "DECK_TACTICS_TARGET_ENEMY"},
        { TacticsTableAccessor.Target.enemy_team, "DECK_TACTICS_TARGET_ENEMYTEAM"},
        { TacticsTableAccessor.Target.team, "DECK_TACTICS_TARGET_TEAM"},
        { TacticsTableAccessor.Target.self, "DECK_TACTICS_TARGET_SELF"},
        { TacticsTableAccessor.Target.all, "DECK_TACTICS_TARGET_ALL"},
        { TacticsTableAccessor.Target.selfAndRival, "DECK_TACTICS_TARGET_SELFANDENEMY"},
        { TacticsTableAccessor.Target.none, "SYSTEM_MSG_GENDER_UNKNOWN"},
    };

    /// <summary>
    /// Both none and etc map to the same "other" message key.
    /// </summary>
    Dictionary<TacticsTableAccessor.CategoryType, string> type = new Dictionary<TacticsTableAccessor.CategoryType, string>()
    {
        { TacticsTableAccessor.CategoryType.none, "DECK_TACTICS_TYPE_OTHER"},
        { TacticsTableAccessor.CategoryType.attack, "DECK_TACTICS_TYPE_ATK"},
        { TacticsTableAccessor.CategoryType.defence, "DECK_TACTICS_TYPE_DEF"},
        { TacticsTableAccessor.CategoryType.politic, "DECK_TACTICS_TYPE_INT"},
        { TacticsTableAccessor.CategoryType.situation, "DECK_TACTICS_TYPE_SIT"},
        { TacticsTableAccessor.CategoryType.etc, "DECK_TACTICS_TYPE_OTHER"},
    };

    /// <summary>
    /// Each dictionary lookup throws KeyNotFoundException for an unmapped value, which stops
    /// filling the labels that come after it.
    /// </summary>
    public void setTacticsStatusSprite(TacticsStatus status, TacticsTableAccessor accessor) {

        string id = status.Id;

        MessageTableAccessor messageTable = Singleton<MessageTableAccessor>.Instance;

        CharacterStatusSprites.setSpriteText(this.nameSprite_, accessor.getName(id));

        CharacterStatusSprites.setSpriteText(this.timingSprite_,
                                             messageTable.getMessage(this.timimg[accessor.getTiming(id)]));

        CharacterStatusSprites.setSpriteText(this.targetSprite_,
                                             messageTable.getMessage(this.target[accessor.getTarget(id)]));

        CharacterStatusSprites.setSpriteText(this.typeSprite_,
                                             messageTable.getMessage(this.type[accessor.getCategory(id)]));

        CharacterStatusSprites.setSpriteText(this.descSprite_, accessor.getDesc(id));

        // Amount is passed to the helper as it is.
        CharacterStatusSprites.setSpriteText(this.haveSprite_, status.Amount);

        // The rarity sprite is optional; the other labels go through the shared helper.
        if(null != this.raritySprite_) {
            this.raritySprite_.PlayAnim(this.rarity[status.Rarity]);
        }
 
    }
}
