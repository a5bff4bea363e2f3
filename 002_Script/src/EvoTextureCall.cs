/*
 * On Start, finds a DeckConflate in the scene and runs its setEffectTexture coroutine on this
 * object, passing the chosen texture type and this renderer's material so that the texture is
 * applied to it.
 */
using UnityEngine;

public class EvoTextureCall : MonoBehaviour {

    public enum TextureType { 
        RootCard,
        LeafCard,
        RootBustUp,
    }
    public TextureType type;

    void Start() {
        DeckConflate deckConflate = FindObjectOfType(typeof(DeckConflate)) as DeckConflate;

        StartCoroutine(deckConflate.setEffectTexture(type, renderer.material));
    }
}
