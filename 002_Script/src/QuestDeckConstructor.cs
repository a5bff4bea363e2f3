/*
 * Builds the quest deck screen from cached deck data. Each deck slot child node gets a character
 * sprite and a name, and the deck's attack, defence and intelligence totals go into text nodes.
 * setup first counts the slots that will load and hands that count to a CounterTrigger. Every
 * sprite load callback then raises the trigger's Reference. When the last load ends, loadedSprites
 * renders this whole object into a new snapshot sprite placed where this object stood, and then
 * asks PlayerDeckCache to save its asset cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// クエストデッキ構築シーン
/// </summary>
public class QuestDeckConstructor : MonoBehaviour
{
  /// <summary>
  /// Each sprite that add starts loading is kept here.
  /// </summary>
  private List<AsyncLoadSprite> images_ = new List<AsyncLoadSprite>();
  /// <summary>
  /// imageSize_g goes into the SimpleSprite pixel dimensions, while imageSpriteSize_g is the size
  /// given to the AsyncLoadSprite itself.
  /// </summary>
  private static readonly Vector2 imageSize_g = new Vector2(75.0f, 100.0f);
  private static readonly Vector2 imageSpriteSize_g = new Vector2(60.0f, 80.0f);
  private static readonly string nameNodeName_g = "name";
  private static readonly string attackNodeName_g = "attack";
  private static readonly string defenceNodeName_g = "defence";
  private static readonly string intelligenceNodeName_g = "intelligence";

  public void setup()
  {
    QuestDataCache cache = Singleton<QuestDataCache>.Instance;
    Hashtable charas = cache.Characters;
    int deckIndex = 0;
    // Only deck "0" of the active deck set is read. Its "ids" table maps slot node names to
    // character ids held as double.
    Hashtable deck = (Hashtable)((Hashtable)cache.Decks[QuestDataCache.activeDeckName_g])[deckIndex.ToString()];
    Hashtable ids = (Hashtable)deck["ids"];
    // The trigger is sized to the deck slots that will start a load, so loadedSprites runs once
    // every one of their callbacks arrives.
    int loadCount = 0;
    foreach (DictionaryEntry id in ids)
    {
      // This test must match the early returns in add. If a slot passes here but add skips it, or
      // the reverse, the trigger count and the number of callbacks no longer agree.
      if (typeof(double) == id.Value.GetType() && charas.ContainsKey(((int)(double)id.Value).ToString()) && null != this.transform.FindChild((string)id.Key))
        loadCount++;
    }
    CounterTrigger trigger = new CounterTrigger(loadCount, loadedSprites);
    foreach (DictionaryEntry id in ids)
    {
      // Entries whose value is not a double are skipped here and were not counted above.
      if (typeof(double) != id.Value.GetType())
        continue;
      int charaId = ((int)(double)id.Value);
      add((string)id.Key, charaId.ToString(), charas, delegate() {
        trigger.Reference++;
      });
    }
    // The totals are written at once, without waiting for the sprite loads.
    QuestDataCache.DeckParameter parameter = cache.CurrentDeckParameter;
    setValue(this.transform, attackNodeName_g, parameter.atkPoint_.ToString());
    setValue(this.transform, defenceNodeName_g, parameter.defPoint_.ToString());
    setValue(this.transform, intelligenceNodeName_g, parameter.intPoint_.ToString());
  }

  /// <summary>
  /// addする
  /// </summary>
  /// <param name="id"></param>
  /// <param name="charaId"></param>
  /// <param name="charaTable"></param>
  private void add(string id, string charaId, Hashtable charaTable, AsyncLoadSprite.Callback callback)
  {
    // Unknown character ids and slots with no matching child node return before any load starts,
    // so no callback fires for them.
    if (!charaTable.ContainsKey(charaId))
      return;
    Transform node = this.transform.FindChild(id);
    if (null == node)
      return;
    Hashtable chara = (Hashtable)charaTable[charaId];
    string baseId = (string)chara["baseId"];
    // grade is stored as a double and truncated to int. Together with baseId it picks both the
    // image name and the asset name.
    int grade = ((int)(double)chara["grade"]);
    CharacterTableAccessor accessor = Singleton<CharacterTableAccessor>.Instance;
    string imageFilename = accessor.getImageName(baseId, grade, "_1_01");
    string assetName = accessor.getAssetName(baseId, grade);
    AsyncLoadSprite loadSprite = node.gameObject.GetComponent<AsyncLoadSprite>();
    loadSprite.setSize(imageSpriteSize_g.x, imageSpriteSize_g.y);
    SimpleSprite simepleSprite = loadSprite.GetComponent<SimpleSprite>();
    simepleSprite.pixelDimensions = imageSize_g;
    // lowerLeftPixel.y is set to the image height, 100.
    simepleSprite.lowerLeftPixel.y = imageSize_g.y;
    loadSprite.load(assetName, imageFilename, callback);
    images_.Add(loadSprite);
    setValue(node, nameNodeName_g, accessor.getName(baseId));
  }

  private void setValue(Transform root, string nodeName, string text)
  {
    // A missing child node leaves the text unchanged and raises no error.
    Transform node = root.FindChild(nodeName);
    if (null == node)
      return;
    SpriteText spriteText = node.gameObject.GetComponent<SpriteText>();
    spriteText.Text = text;
  }

  /// <summary>
  /// ロード完了
  /// </summary>
  private void loadedSprites()
  {
    // The snapshot object takes this object's name and goes under the same parent at the same
    // local position, so it takes this object's place.
    AsyncLoadSprite snapshot = (new GameObject(this.gameObject.name)).AddComponent<AsyncLoadSprite>();
    snapshot.setSize(488.0f, 117.0f);
    snapshot.gameObject.transform.parent = this.gameObject.transform.parent;
    snapshot.gameObject.transform.localPosition = this.gameObject.transform.localPosition;
    // This object is moved to a fixed world position before mappedSnapshot renders it into a 1024
    // by 256 texture, while the snapshot sprite itself is 488 by 117.
    this.gameObject.transform.position = new Vector3(-512.0f, 128.0f, 100.0f);
    snapshot.mappedSnapshot(this.gameObject, 1024, 256, delegate() {
      // Once the snapshot is ready, it is shifted to a fixed local offset.
      snapshot.transform.localPosition = new Vector3(241.0f, 61.0f, 100.0f);
    });
    // The save is requested right after the snapshot call, not inside its callback.
    Singleton<PlayerDeckCache>.Instance.saveAssetCache();
  }
}
