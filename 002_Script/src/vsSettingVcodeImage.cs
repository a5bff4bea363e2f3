/*
 * Fetches a verification-code image from the server and shows it on sprite_, loading it at Start
 * and again on each click. The response string is URL-unescaped, stripped of CRLF pairs and
 * spaces, base64-decoded into a texture, and fitted to the sprite. An empty string hides the
 * sprite's renderer instead.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class vsSettingVcodeImage : MonoBehaviour
{
	public SimpleSprite sprite_;
	
	private UIButton button_;

	public vsSettingVcodeImage()
	{
	}
	
	public string FixBase64ForImage(string Image)
	{
	   StringBuilder sbText = new StringBuilder(Image,Image.Length);
	   // Removes CRLF pairs and then spaces, so "ab c" followed by CRLF and "d" becomes "abcd".
	   sbText.Replace("\r\n", string.Empty);
	   sbText.Replace(" ", string.Empty);
	   return sbText.ToString();
	}
	public void mouseClick()
	{
		loadVcodeImage();
		// The button stays disabled for one second after a click, which limits how often new
		// images are requested; waitForBoxCollider is started by name.
		button_.enabled = false;
		StartCoroutine("waitForBoxCollider");
	}
	
	private IEnumerator waitForBoxCollider()
	{
		yield return new WaitForSeconds(1.0f);
		button_.enabled = true;
	}
	
	public void loadVcodeImage()
	{
		// Texture2D.LoadImage resizes the texture to the decoded image, so 240x60 is only the
		// starting size.
		Texture2D texture = new Texture2D(240, 60);
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender){

			WebApiClient webapi = (WebApiClient)sender;
			webapi.getVcode(
				delegate(object result) { 		
				string VCodeImage = (string)((Hashtable)result)["VCodeImage"];
			
				if(string.IsNullOrEmpty(VCodeImage))
				{
					MeshRenderer mr = sprite_.gameObject.GetComponent<MeshRenderer>();
					mr.enabled = false;
					return;
				}
				string UnESCimage = WWW.UnEscapeURL(VCodeImage);
				byte[] imageBytes = System.Convert.FromBase64String(FixBase64ForImage(UnESCimage));
				texture.LoadImage(imageBytes);
				
				setImage2Sprite(texture);
			});
		});
	}
	
	private void setImage2Sprite(Texture texture)
	{
		SimpleSprite ss = sprite_;
		MeshRenderer spriteRenderer = ss.gameObject.GetComponent<MeshRenderer>();
		if (null == spriteRenderer)
			return;
		Material newmat = new Material(Shader.Find("Diffuse"));
		newmat.name = "vCodeImg";
		spriteRenderer.material = newmat;
		newmat.SetTexture("_MainTex", texture);
		newmat.SetColor("_Color", Color.white);
		spriteRenderer.sharedMaterial = newmat;

		Vector2 textureSize = Vector2.zero;
		// supposedTextureSize is used only when both of its parts are non-zero.
		if (ss.supposedTextureSize.x != 0 && ss.supposedTextureSize.y != 0)
		{
			textureSize.x = ss.supposedTextureSize.x;
			textureSize.y = ss.supposedTextureSize.y;
		}
		else
		{
			textureSize.x = texture.width;
			textureSize.y = texture.height;
		}

		Vector2 supposedDimensions = Vector2.zero;
		float width = supposedDimensions.x;
		float height = supposedDimensions.y;
		// supposedDimensions is always zero here, so width and height always take textureSize.
		if(width == 0f && height == 0f)
		{
			width = textureSize.x;
			height = textureSize.y;
		}

		Vector2 lowerLeftPixel = ss.lowerLeftPixel;
		if (lowerLeftPixel.x == 0 && lowerLeftPixel.y == 0)
		{
			lowerLeftPixel.x = 0;
			// Defaults the lower-left pixel to the bottom row, which is (0, 60) for an image 60
			// high.
			lowerLeftPixel.y = height;
		}

		Vector2 pixelDimensions = ss.pixelDimensions;
		if(pixelDimensions.x == 0f && pixelDimensions.y == 0f)
		{
			pixelDimensions.x = width;
			pixelDimensions.y = height;
		}

		ss.Setup(width, height, lowerLeftPixel, pixelDimensions, spriteRenderer.material);
		ss.CalcSize();
		ss.enabled = true;
	}
	
	private void Start()
	{
		// button_ is found here, so mouseClick depends on Start having run.
		button_ = GetComponentInChildren<UIButton>();
		loadVcodeImage();
	}


	private void Awake()
	{
	}

	private void OnGUI()
	{
		
	}
}
