/*
 * Loads one texture asynchronously for a LoginCrossFader, then destroys its own host object.
 */
using UnityEngine;

public class LoginLoadingTask : MonoBehaviour
{
	private int id = -1;

	public void setup(LoginCrossFader fader, int loadingId, string texName)
	{
		id = loadingId;

		string path = AssetPathConverter.convertUnity3dUrl(texName);
		ServiceLocator<AsyncAssetLoader>.Instance.load(path, texName, string.Empty, new AsyncAssetLoader.Impl<Texture2D>.Callback((Texture2D texture)=>{
			LoginDebug.Log("Finish Tex Load !");
			// Only the newest request's texture is applied; results from older ids are dropped.
			if(fader != null && fader.getCurLoadingId() == id)
			{
				fader.setDestTexture(texture);
			}
			if(gameObject != null)
			{
				Destroy(gameObject);
			}
		}));
	}
}
