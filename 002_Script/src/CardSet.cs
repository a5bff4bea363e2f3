/*
 * Builds a centred row of five card slots in Start and fills them from deck hashtables whose keys
 * are slot indexes. Each set method parses the key to an int and writes that slot, so keys must be
 * 0 to 4. cards_ is only filled in Start, so set calls made before Start index an empty list.
 * setPlayerCard also totals stats into a DeckParamater.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardSet : MonoBehaviour {

    public const int characterNum = 5;

    private const float widthDistance = 124;
    private const float widthDistance_icon = 90;

    private List<SettingCardObj> cards_;
    public int cardsCount { get { return cards_.Count; } }

    /// <summary>
    /// Read in Start, so it must be set before then; it picks both the narrower spacing and the
    /// icon prefab.
    /// </summary>
    public bool isUseItemIcon = false;

    private LimitTimeBounusTableAccessor limitBonusTable_;

    void Awake()
    {
        cards_ = new List<SettingCardObj>();
    }

    // Use this for initialization
    void Start () 
    {
        limitBonusTable_ = Singleton<LimitTimeBounusTableAccessor>.Instance;

        float buf = widthDistance;
        string bunObjName = "cardObject";
        if (isUseItemIcon)
        { 
            buf = widthDistance_icon;
            bunObjName = "cardObject_icon";
        }

        for (int i = 0; i < characterNum; i++)
        {
            GameObject buf_instantiate = (GameObject)Instantiate(SceneResources.load<GameObject>(bunObjName ));
            buf_instantiate.transform.parent = this.transform;

            // (i - 2) centres the slots on the parent: with 124 spacing, slot 0 is at -248 and
            // slot 4 is at +248; with icons the range is ±180.
            buf_instantiate.transform.localPosition = Vector3.right * (i - 2) * buf;

            cards_.Add(buf_instantiate.GetComponent<SettingCardObj>());
        }

    }


    /// <summary>
    /// Each slot's character id is looked up in characterTable. Ids with no entry clear the slot
    /// and hide both bonus sprites, adding nothing to the result. afteBonusList is keyed by the
    /// character's numeric id as a string; null shows no bonus.
    /// </summary>
    public DeckParamater setPlayerCard(Hashtable characterTable, Hashtable deckcharacterTable, Dictionary<string, Hashtable> afteBonusList)
    {
        HashAccessor characterAccess = new HashAccessor(characterTable);
        DeckParamater param = new DeckParamater();
        foreach (DictionaryEntry deckTable in deckcharacterTable)
        {
            int slotIndex = int.Parse(deckTable.Key.ToString());
            string characterId = deckTable.Value.ToString();
            Hashtable characterHash = characterAccess.getHash(characterId);

            if (null == characterHash)
            {
                cards_[slotIndex].setCardCharacter(string.Empty, 0);
                cards_[slotIndex].afterBonusSprite_.gameObject.active = false;
                cards_[slotIndex].timeBonusSprite_.gameObject.active = false;
                continue;
            }

            // This is the same hash as characterHash, fetched again.
            HashAccessor charPlayerHash = new HashAccessor(characterAccess.getHash(characterId));

            string id = charPlayerHash.getString("baseId");
            int grade = charPlayerHash.getInt("grade");

            cards_[slotIndex].setCardCharacter(id, grade);

            string bunCharId = charPlayerHash.getInt("id").ToString();
            if (null != afteBonusList && afteBonusList.ContainsKey(bunCharId))
            {
                cards_[slotIndex].afterBonusSprite_.gameObject.active = true;
                Hashtable bunAfterBonusHash = afteBonusList[bunCharId];
                // The animation name comes from the atk value, e.g. atk 10 plays "bonus10".
                cards_[slotIndex].afterBonusSprite_.PlayAnim("bonus" + bunAfterBonusHash["atk"].ToString());
            }
            else
            {
                cards_[slotIndex].afterBonusSprite_.gameObject.active = false;
            }
            
            // Only filled slots add entries, in hashtable enumeration order, which need not match
            // slot order.
            param.gradeList_.Add(grade);
            param.levelList_.Add(charPlayerHash.getInt("level"));

            // Sums are kept in long.
            param.sumAtk_ += charPlayerHash.getLong("atk");
            param.sumDef_ += charPlayerHash.getLong("def");
            param.sumInt_ += charPlayerHash.getLong("int");           
            
        }

        return param;
    }

    /// <summary>
    /// Adversary deck values are nested hashtables holding baseId and a grade stored as a double.
    /// </summary>
    public void setAdversaryCard(Hashtable deckData)
    {
        foreach (DictionaryEntry deckTable in deckData)
        {
            int slotIndex = int.Parse(deckTable.Key.ToString());
            Hashtable charDeckHash = (Hashtable)deckTable.Value;

            string id = charDeckHash["baseId"].ToString();

            cards_[slotIndex].setCardCharacter(id, (int)(double)charDeckHash["grade"]);
        }
    }

    /// <summary>
    /// Returns true when any named tactic has amount 0. Ids that are empty or "empty" are shown
    /// with amount 0 but do not set the flag.
    /// </summary>
    public bool setTacticsCard(Hashtable tacticsTable, Hashtable deckTacticsTable)
    {
        bool isEmptyTactics=false;

        foreach (DictionaryEntry deckTable in deckTacticsTable)
        {
            int slotIndex = int.Parse(deckTable.Key.ToString());
            string tacticsId=deckTable.Value.ToString();
            if (tacticsId.Length == 0 || tacticsId == "empty")
            {
                cards_[slotIndex].setCardTactics(tacticsId, 0);
            }
            else
            {
                Hashtable tableHash = (Hashtable)tacticsTable[tacticsId];
                int amount = (int)(double)tableHash["amount"];

                if(amount==0)
                {
                    isEmptyTactics=true;
                }

                cards_[slotIndex].setCardTactics(tacticsId, amount);
            }
            // Every slot named in the deck table is shrunk to 0.75, whether filled or not.
            cards_[slotIndex].transform.localScale = Vector3.one * 0.75f;
        }

        return isEmptyTactics;
    }

    /// <summary>
    /// Same flow as setTacticsCard, but calls resetCardTactics on each slot.
    /// </summary>
    public bool resetTacticsCard(Hashtable tacticsTable, Hashtable deckTacticsTable)
    {
        bool isEmptyTactics=false;

        foreach (DictionaryEntry deckTable in deckTacticsTable)
        {
            int slotIndex = int.Parse(deckTable.Key.ToString());
            string tacticsId=deckTable.Value.ToString();
            if (tacticsId.Length == 0 || tacticsId == "empty")
            {
                cards_[slotIndex].resetCardTactics(tacticsId, 0);
            }
            else
            {
                Hashtable tableHash = (Hashtable)tacticsTable[tacticsId];
                int amount = (int)(double)tableHash["amount"];

                if(amount==0)
                {
                    isEmptyTactics=true;
                }

                cards_[slotIndex].resetCardTactics(tacticsId, amount);
            }
            cards_[slotIndex].transform.localScale = Vector3.one * 0.75f;
        }

        return isEmptyTactics;
    }

    public void setEquipCard(Hashtable equipTable, Hashtable deckEquipTable)
    {
        // With no equip table, no slot is touched, not even the scaling.
        if (null == equipTable)
        {
            return;
        }

        HashAccessor equipAccess = new HashAccessor(equipTable);
        foreach (DictionaryEntry deckTable in deckEquipTable)
        {
            int slotIndex = int.Parse(deckTable.Key.ToString());
            string equipId = deckTable.Value.ToString();
            Hashtable equipHash = equipAccess.getHash(equipId);

            // Equip ids missing from the table clear the slot's equipment.
            if (null == equipHash)
            {
                cards_[slotIndex].setCardEquip(string.Empty, 0);
            }
            else
            {
                HashAccessor equipPlayerHash = new HashAccessor(equipAccess.getHash(equipId));

                string id = equipPlayerHash.getString("baseId");
                int grade = equipPlayerHash.getInt("grade");

                cards_[slotIndex].setCardEquip(id, grade);
            }

            cards_[slotIndex].transform.localScale = Vector3.one * 0.75f;
        }
    }

    /// <summary>
    /// Totals and per-slot lists returned by setPlayerCard; it starts at zero sums with empty
    /// lists.
    /// </summary>
    public class DeckParamater
    {
        public long sumAtk_;
        public long sumDef_;
        public long sumInt_;

        public List<int> gradeList_;
        public List<int> levelList_;

        public DeckParamater()
        {
            sumAtk_ = 0;
            sumDef_ = 0;
            sumInt_ = 0;

            gradeList_ = new List<int>();
            levelList_ = new List<int>();
        }
    }
}
