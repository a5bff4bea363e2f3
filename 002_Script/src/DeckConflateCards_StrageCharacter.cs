/*
 * Loads the player's storage characters into the conflate card list and lays out ten card slots.
 * setup caches the table accessors and queues a reliable web request; its callback sets the
 * storage capacity, builds a status for each entry and then calls end. createStatus uses the
 * cached accessors, so it works only after setup has stored them, and it flags characters that the
 * deck scene lists as protected.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class DeckConflateCards_StrageCharacter : DeckConflateCards_Character
{
    public DeckConflateCards_StrageCharacter()
        :base()
    {
    }

    void Awake()
    {
    }

    protected override void setup(setUpEnd end)
    {
        // The cached accessors are handed to every CharacterStatus built in createStatus.
        skillTableAccessor_ = Singleton<SkillTableAccessor>.Instance;
        skillLevelTable_ = Singleton<SkillLevelTableAccessor>.Instance;
        characterTable_ = Singleton<CharacterTableAccessor>.Instance;
        levelTable_ = Singleton<CharacterLavelTableAccessor>.Instance;
        gradeTable_ = Singleton<CharacterGradeTableAccessor>.Instance;
        
        infoCardResource_ = SceneResources.load<GameObject>("characterCardParamater");

        // The fetch runs through the reliable RPC queue, so the card list is built inside the
        // callback and end is signalled only after that.
        ServiceLocator<RpcQueue>.Instance.reliable((System.Object sender) =>
        {
            WebApiClient webApi = (WebApiClient)sender;

            webApi.getStorageCharacters((object result) =>{
                UnityEngine.Debug.Log("character List get!! DeckConflateCards_StorageCharacter");

                // A null result is passed on as null to createStatus.
                Hashtable charalist = result == null
                                ? null
                                : (Hashtable)result;
                // extendSlot comes out of the hash as a boxed double, so it is unboxed as double
                // before the int cast. For example, 3 extended slots plus an initial count of 50
                // gives a listHaveMax of 53.
                listHaveMax = (int)(double)deckScene_.StorageInfoHash["extendSlot"] 
                            + Singleton<DefinesTableAccessor>.Instance.getStorageInitCount();
                createStatus(charalist, BaseType.Storage);

                end();
                });
        });

        if (deckBG_ == null)
            deckBG_ = SceneResources.load<GameObject>("deckBG");

        if (deckStockBase_ == null)
            deckStockBase_ = SceneResources.load<GameObject>("StockBase2");

        // The slot positions are filled in this call, apart from the queued request.
        int count = 0;

        switch (ServiceLocator<Configs>.Instance.Layout)
        {
            case Configs.LayoutType.Low:
                // Ten slots in 2 lines of 5. x runs from -280 to 280 in steps of 140, and y is 50
                // for the first line and -80 for the second.
                cardPosition = new Vector3[10];
                // ôÕÛWïWíèbê›íË
                for (int line = 0; line < 2; line++)
                {
                    for (int row = 0; row < 5; row++)
                    {
                        cardPosition[count].Set(
                            -280.0F + 140.0F * row,
                             50.0F - 130.0F * line, 110);
                        count++;
                    }
                }
                break;

            default:
                // Same 2 by 5 grid with more vertical spacing: y is 100 and -100.
                cardPosition = new Vector3[10];
                // ôÕÛWïWíèbê›íË
                for (int line = 0; line < 2; line++)
                {
                    for (int row = 0; row < 5; row++)
                    {
                        cardPosition[count].Set(
                            -280.0F + 140.0F * row,
                            100.0F - 200.0F * line, 110);
                        count++;
                    }
                }
                break;
        }
    }

    override protected CardStatus createStatus(string key, Hashtable hash)
    {
        // ìTÇ≤órê∂¬
        CharacterStatus status = new CharacterStatus(key, hash,
                                                     skillTableAccessor_,
                                                     skillLevelTable_,
                                                     characterTable_,
                                                     levelTable_,
                                                     gradeTable_);

        // A card whose id is in the scene's ProtectIds is marked Protect on its status.
        if (deckScene_.ProtectIds.Contains(status.Id))
        {
            status.Protect = true;
        }

        return status;
    }

}
