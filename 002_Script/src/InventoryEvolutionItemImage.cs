/*
 * Puts an evolution preview texture on this object's renderer. Start switches the material to a
 * transparent shader and finds the InventoryEvolutionList. It then checks once per frame for the
 * source, destination or after-evolution texture, chosen by type_. The first non-null texture
 * becomes the material's main texture.
 */
using UnityEngine;
using System.Collections;

public class InventoryEvolutionItemImage : MonoBehaviour {
    //-------------------------------------------------------
    //!< 描画要素
    public enum ImageType {
      src,          //!< 進化元
        dest,       //!< 進化先
        after,      //!< 進化後
    }

    //-------------------------------------------------------
    //!< 描画タイプ
    public ImageType type_;

    //-------------------------------------------------------
    //!< 初期化
    private IEnumerator Start()
    {
        renderer.material.shader = Shader.Find("Transparent/Diffuse");

        InventoryEvolutionList evoList_ =
            FindObjectOfType(typeof(InventoryEvolutionList)) as InventoryEvolutionList;

        Texture2D texture = null;
        // The loop yields one frame per try, so it keeps waiting until the list supplies a
        // texture. If none ever appears, the loop never ends.
        while (texture == null)
        {
            switch (type_)
            {
                case ImageType.src: texture = evoList_.SrcTexture; break;
                case ImageType.dest: texture = evoList_.DestTexture; break;
                case ImageType.after: texture = evoList_.AfterTexture; break;
            }

            yield return null;
        }

        renderer.material.mainTexture = texture;
    }
}
