/*
 * Shows a texture on this object's SimpleSprite, taken from one of three sources: the async asset
 * loader, scene resources, or a rendered snapshot of a GameObject. Each entry point first cancels
 * any pending async request. It then stores the completion callback and records fileName_. Every
 * source ends in resetTexture, which picks a material, sizes the sprite and then fires the
 * callback. fileName_ also acts as a guard: loading the same non-empty name again skips the reload
 * and calls back at once. clear releases snapshot textures and owned materials, disables
 * rendering, and runs again on destroy.
 */
using UnityEngine;
using System.IO;

[RequireComponent(typeof(SimpleSprite))]
public class AsyncLoadSprite : MonoBehaviour
{
    private string fileName_ = string.Empty;
    private Vector2 size_ = Vector2.zero;
    private Color color_ = Color.white;

    /// <summary>
    /// Handle of the pending asynchronous request; zero means nothing is pending, which cancel
    /// relies on to skip the loader call.
    /// </summary>
    private uint loadKey_;

    private Camera camera_;

    private Callback callback_;

    bool isValid_;

    /// <summary>
    /// Set by mappedSnapshot so clear knows the main texture is a RenderTexture whose memory must
    /// be released.
    /// </summary>
    bool bRenderTexture_ = false;

    /// <summary>
    /// Holds the material only when this component created the one the renderer uses; clear
    /// destroys it, and shared library materials are never stored here.
    /// </summary>
    private Material material_;

    //------------------------------
	public bool IsValid {
		get {
			return isValid_;
		}
	}
	
	//------------------------------
	public Camera RenderCamera {
		get {
			return camera_;
		}
		set {
			camera_ = value;
		}
	}
	//------------------------------
	public Color MainColor {
		get {
			return color_;
		}
		set {
			color_ = value;
			applyColor();
		}
	}
	//------------------------------
	private void applyColor() {
		// Before the first texture arrives there is nothing to tint; the color stays in color_ and
		// resetTexture applies it later.
		if (isValid_ == false) {
			return;
		}
		
		MeshRenderer mesh = GetComponent<MeshRenderer>();
		if (null == mesh) {
			return;
		}
		
		Material mat = mesh.material;
		mat.SetColor("_Color", color_);
	}
	
	//------------------------------
	private void Awake()
	{
		SimpleSprite simpleSprite = GetComponent<SimpleSprite>();
		
		MeshRenderer renderer = GetComponent<MeshRenderer>();
		if (null == renderer) {
			simpleSprite.enabled = false;
			return;
		}
		
		// Keeps the renderer hidden until a material exists, so nothing is drawn before a texture
		// is loaded.
		renderer.enabled = (renderer.material == null)? false : true;
	}
	
	//------------------------------
	public void load(string fileName)
	{
		load(fileName, 1);
	}

    //------------------------------
    public static string getAssetName(string fileName, int grade)
    {
        string path = Path.GetFileNameWithoutExtension(fileName);
        // Example: "icons/foo.png" with grade 12 gives "foo_02", because the grade wraps to 2 and
        // is padded to two digits.
        string assetName = path + string.Format("_{0:00}", toReincarnationGrade(grade));

        return assetName;
    }

    public static int toReincarnationGrade(int grade)
    {
        // Maps grades cyclically onto 1..10: 1→1, 10→10, 11→1, 12→2. Grades below 1 are not
        // wrapped into that range; for example 0 gives 0.
        return ((grade - 1) % 10) + 1;
    }

	//------------------------------
	public void load(string fileName, int grade)
	{
        load(fileName, grade, () => { });
	}

    //------------------------------
    public void load(string fileName, int grade, Callback callback)
    {
        // fileName_ is set as soon as a request starts, so this shortcut also fires while an
        // earlier load of the same file is still in flight.
        if(fileName != string.Empty && fileName_ == fileName) {
            callback();
            return;
        }

        string assetName = getAssetName(fileName, grade);

        load(fileName, assetName, callback);
    }

    public void load(string fileName, string assetName, Callback callback)
    {
        if (fileName != string.Empty && fileName_ == fileName)
        {
            callback();
            return;
        }

        // Drops any earlier request so its late result cannot replace this texture or fire the new
        // callback.
        cancel();

        callback_ = callback;

        fileName_ = fileName;

        // When the texture is ready the loader calls reset; the returned key is kept so cancel can
        // withdraw the request.
        loadKey_ = ServiceLocator<AsyncAssetLoader>.Instance.load(fileName_, assetName, string.Empty, reset);
    }
	
	//------------------------------
	public void loadSceneResource(string assetName, Callback callback)
	{
		cancel();
		
		callback_ = callback;
			
		fileName_ = assetName;
		// Loaded synchronously. If the result is null the sprite keeps its previous state and the
		// stored callback is not invoked.
		Texture2D texture = SceneResources.load<Texture2D>(assetName);
		if (null != texture) {
			resetTexture(texture);
		}
	}

    //------------------------------
    public void mappedSnapshot(GameObject root, int width, int height, Callback callback)
    {
        cancel();

        callback_ = callback;

        fileName_ = "renderTexture";

        bRenderTexture_ = true;

        RenderingSnapshot renderingSnapshot = new RenderingSnapshot();
        // The snapshot texture goes through the same resetTexture path; because bRenderTexture_ is
        // set, clear later releases it.
        renderingSnapshot.process(root, width, height, RenderTextureFormat.Default, (tex) =>
        {
            resetTexture(tex);
        }, 0f);
    }

    //------------------------------
    public void setSize(float width, float height)
    {
        // Only read by resetTexture, so it must be set before the texture arrives. Leaving both at
        // zero means the texture's own size is used.
        size_.x = width;
        size_.y = height;
    }

    //------------------------------
    public delegate void Callback();

	//------------------------------
	private void OnDestroy()
	{
		clear ();
	}
	
	//------------------------------
	public void clear()
	{
		// Unity overloads == so a destroyed component compares equal to null; this returns early
		// when called after destruction.
		if (null == this) {
			return;
		}
		
		cancel();
		
		MeshRenderer renderer = GetComponent<MeshRenderer>();

        if(bRenderTexture_)
        {
            // Frees the snapshot's GPU memory before detaching it from the material.
            RenderTexture mainTexture = (renderer.material.mainTexture as RenderTexture);

            if (null != mainTexture)
                mainTexture.Release();

            renderer.material.mainTexture = null;

            bRenderTexture_ = false;
        }

		if(null != renderer)
			renderer.enabled = false;

		SimpleSprite simpleSprite = GetComponent<SimpleSprite>();
		if (null != simpleSprite)
			simpleSprite.enabled = false;
		
		if (null != material_) {
			Destroy(material_);
			material_ = null;
		}
		
		// Resetting the name lets the next load of the same file go through instead of taking the
		// same-name shortcut.
		fileName_ = string.Empty;
		
		callback_ = null;
	}
	
	//------------------------------
	private void cancel()
	{
		if (loadKey_ == 0) {
			return;
		}
		
		ServiceLocator<AsyncAssetLoader>.Instance.cancel<Texture2D>(loadKey_);
		loadKey_ = 0;
	}

    //------------------------------
    private void reset(Texture2D texture)
    {
        resetTexture(texture);
    }

	//------------------------------
    private void resetTexture(Texture texture)
    {
        // An async completion can arrive after this component was destroyed; Unity's null
        // comparison catches that case.
        if (null == this) {
        	return;
        }
        
        // The request has completed, so there is nothing left for cancel to withdraw.
        loadKey_ = 0;
        
        MeshRenderer renderer = GetComponent<MeshRenderer>();
        if (null == renderer) {
            return;
        }
        
        // Builds a candidate material named after the texture and asks MaterialLibrary for a
        // match. If the renderer ends up holding the candidate itself, this component owns it and
        // records it in material_. Otherwise the candidate is destroyed and the library's material
        // is used.
        Material mat = new Material(Shader.Find("Transparent/Diffuse"));
        mat.name = texture.name;
        Material found = Singleton<MaterialLibrary>.Instance.find(mat);
        renderer.material = found;
        if(mat == renderer.material) {
            material_ = mat;
        }
        else {
            Destroy(mat);
            mat = found;
        }

        // Texture and current color go onto whichever material was chosen, so a MainColor set
        // before loading is applied here.
        mat.SetTexture("_MainTex", texture);
        mat.SetColor("_Color", color_);
        renderer.sharedMaterial = mat;
        
        SimpleSprite simpleSprite = GetComponent<SimpleSprite>();
        
        if (null != RenderCamera) {
            simpleSprite.RenderCamera = RenderCamera;
        }
		
		Vector2 textureSize = Vector2.zero;
		// The base size comes from SimpleSprite's supposedTextureSize when both axes are non-zero;
		// otherwise the texture's pixel size is used.
		if (simpleSprite.supposedTextureSize.x != 0 && simpleSprite.supposedTextureSize.y != 0) {
			textureSize.x = simpleSprite.supposedTextureSize.x;
			textureSize.y = simpleSprite.supposedTextureSize.y;
		}
		else {
			textureSize.x = texture.width;
			textureSize.y = texture.height;
		}
		
		float width = size_.x;
		float height = size_.y;

        // Example: size_ (0,0) with a 256x128 texture gives 256x128. A size of (100,0) is kept as
        // is, because only the all-zero case falls back.
        if(width == 0 && height == 0)
        {
            width = textureSize.x;
            height = textureSize.y;
        }

		Vector2 lowerLeftPixel = simpleSprite.lowerLeftPixel;
		// An unset (0,0) origin becomes (0, height); with height 128 that is (0,128).
		if (lowerLeftPixel.x == 0 && lowerLeftPixel.y == 0) {
			lowerLeftPixel.x = 0;
			lowerLeftPixel.y = height;
		}

        Vector2 pixelDimensions = simpleSprite.pixelDimensions;
        if (pixelDimensions.x == 0 && pixelDimensions.y == 0)
        {
            pixelDimensions.x = width;
            pixelDimensions.y = height;
        }

		simpleSprite.Setup(width, height, lowerLeftPixel, pixelDimensions, renderer.material);
		simpleSprite.CalcSize();
		
		simpleSprite.enabled = true;

        isValid_ = true;

        // The callback runs only after the sprite is fully set up and enabled.
        if (callback_ != null)
            callback_();
    }
}
