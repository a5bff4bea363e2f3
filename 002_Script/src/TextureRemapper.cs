using UnityEngine;

/// <summary>
/// Fetches the texture of one face of a card and hands it on, for a new material.
/// </summary>
public class TextureRemapper
{
	public delegate void Callback( Texture2D texture );

	public void process( string cardName, string textureName, Callback callback )
	{
		Texture2D texture = SceneResources.load<Texture2D>( textureName );
		if ( texture == null ) {
			BattleDebug.LogWarning( "card texture is not exist... [" + cardName + "/" + textureName + "]" );
		}
		callback( texture );
	}
}
