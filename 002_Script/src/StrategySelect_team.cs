/*
 * Fills one team panel in the strategy screen: head count, main and sub country, the ruler
 * portrait, the player-team marker and the drop rate. The main country is the player's own country
 * when it is in the team, otherwise the first listed. A sub country is picked from the list when
 * there is more than one. Portrait and country-name images load asynchronously, and the portrait
 * is sized in the load callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StrategySelect_team : MonoBehaviour
{
    private const int bushoGrade_ = 4;

    public SpriteText countries_;
    public GameObject countryCharacter_;
    public GameObject countryName_;
    public GameObject playerTeam_;
    public SpriteText rateText_;
    public SpriteText subText_;

    private const string formatName = "ui7_030_{0:D3}_1";
    private const string countryFontFileEnd_ = "_01";

    /// <summary>
    /// set team information
    /// </summary>
    /// <param name="amount">number of person</param>
    /// <param name="countryIds">countryIds of team</param>
    /// <param name="myCountryId">my countryId</param>
    /// <param name="rate">drop item rate</param>
    public void setting(int amount, List<string> countryIds, string myCountryId, int rate)
    {
        // An empty or null list leaves the whole panel unchanged.
        if(null == countryIds || countryIds.Count == 0) { return; }
        
        MessageTableAccessor messageAccess = Singleton<MessageTableAccessor>.Instance;

        // setting person's number
        SpriteText teamTitles_ = transform.parent.GetComponentInChildren<SpriteText>();
        // The title is the first SpriteText found under the parent, set to the count with
        // separators plus a unit message.
        teamTitles_.Text = amount.ToString("N0") + messageAccess.getMessage("SYSTEM_MSG_HUMAN");
        
        // ゲームオブジェクトに表示する国を設定するにあたり、プレイヤーの所属チームを基準にする
        bool isMyTeam = countryIds.Contains(myCountryId);
        string mainCountryId = isMyTeam ? myCountryId : countryIds[0];
        string subCountryId = string.Empty;
        if(countryIds.Count > 1)
        {
            int main = countryIds.IndexOf(mainCountryId);
            // XOR with 1 pairs index 0 with 1 and 2 with 3. When the pair partner is past the list
            // end, the preceding country is used instead.
            int sub = main ^ 1;
            // Example: [A, B, C] with main C at index 2 gives sub index 3, which is out of range,
            // so B at index 1 is used; main A gives B.
            subCountryId = countryIds[sub < countryIds.Count ? sub : main - 1];
        }

        // 国名設定
        CountrySettingAccessor countryAccess = Singleton<CountrySettingAccessor>.Instance;
        BeginningEquipmentAccessor beginAccess = Singleton<BeginningEquipmentAccessor>.Instance;

        // 架空の君主のアセットを切り替える
        List<string> characters = beginAccess.getQuestCharacters(mainCountryId);
        // With no quest character for the main country, the function stops here and leaves the
        // name, marker, sub text and rate unset.
        if(null == characters || characters.Count == 0) { return; }

        // The first quest character's grade-4 assets are used as the country's ruler.
        string charaId = characters[0];
        string parameterId = Singleton<ItemsTableAccessor>.Instance.getParameterId(charaId);

        CharacterTableAccessor charaAccess = Singleton<CharacterTableAccessor>.Instance;

        string assetName = charaAccess.getAssetName(parameterId, bushoGrade_);
        string imageName = charaAccess.getImageName(parameterId, bushoGrade_, "_3_01");

        // The callback runs after the image loads; it sizes the sprite by layout and draws it at
        // half alpha.
        countryCharacter_.AddComponent<AsyncLoadSprite>().load(assetName, imageName, () => {

            // サイズ調整
            SimpleSprite sprite = countryCharacter_.GetComponent<SimpleSprite>();
            Configs.LayoutType type = ServiceLocator<Configs>.Instance.Layout;
            Vector2 scale = Vector2.zero;
            Vector2 smallScale = new Vector2(0, 1024);
            Vector2 normalScale = new Vector2(1024, 896);
            scale = (type == Configs.LayoutType.Low)
                  ? new Vector2(512, 448) 
                  : new Vector2(1024, 896);

            sprite.Setup(scale.x, scale.y, smallScale, normalScale);
            countryCharacter_.renderer.material.color = new Color(1, 1, 1, 0.5f);
        });

        // A SimpleSprite already on the object gets a 1024 by 1024 texture size right away, before
        // the load callback runs.
        SimpleSprite existingSprite = countryCharacter_.gameObject.GetComponent<SimpleSprite>();
        if (null != existingSprite)
        {
            existingSprite.supposedTextureSize.x = 1024;
            existingSprite.supposedTextureSize.y = 1024;
        }

        // 国名styleがシーンまたいでるのでそのままロード
        string countryNameImageName = mainCountryId + countryFontFileEnd_;

        // The country-name image is the main id plus "_01", loaded from the bundle path for that
        // id.
        countryName_.AddComponent<AsyncLoadSprite>().load(AssetPathConverter.convertUnity3dUrl(mainCountryId), countryNameImageName, () => {});

        Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
        Transform _transform = countryName_.transform;
        Vector3 localPosition, localScale;
        // In the low layout the name is placed lower and smaller when a sub country name also has
        // to fit.
        switch (layout)
        {
            case Configs.LayoutType.Low: 
                if (subCountryId.Length > 0)
                {
                    localPosition = new Vector3(0, -84, 0);
                    localScale = new Vector3(0.5f, 0.5f, 1f);
                }
                else
                {
                    localPosition = new Vector3(0, -68, 0);
                    localScale = new Vector3(0.7f, 0.7f, 1f);
                }
                _transform.localPosition = localPosition;
                _transform.localScale = localScale;
                break;
            default:
                _transform.localPosition = new Vector3(0, -100, 0);
                _transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                break;
        }
        
        if(isMyTeam)
        {
            // The marker is only switched on here, never off.
            playerTeam_.active = true;
        }

        // 副所属国があれば旧国名表示
        if(subCountryId.Length > 0)
        {
            // The sub country is shown by its old country name.
            subText_.gameObject.SetActiveRecursively(true);
            subText_.Text = countryAccess.getOldCountryNameMessage(subCountryId);
        }

        // ドロップ率を設定
        rateText_.Text = string.Format(messageAccess.getMessage("STRATEGY_MSG_RATE"), rate);
    }
}
