/*
 * Cross-fades between two textures. sp0 always draws opaque, while sp1 holds the incoming texture
 * and its alpha rises by def each frame; when the alpha reaches 1, the texture moves into sp0 and
 * sp1 is hidden. request starts a LoginLoadingTask tagged with a new id, and the loaded texture
 * arrives through setDestTexture.
 */
using UnityEngine;

public class LoginCrossFader : MonoBehaviour
{
	private delegate void State();

	private SimpleSprite spriteSrc = null;
	private SimpleSprite spriteDst = null;
	/// <summary>
	/// Alpha step per frame, not per second: with 0.08 the fade ends on the 13th frame, since 12
	/// steps reach only 0.96.
	/// </summary>
	private float def = 0.08f;
	private float cur = 0.0f;

	private State state;
	private int curLoadingId = 0;

	public int getCurLoadingId()
	{
		return curLoadingId;
	}

	public void setDef(float def)
	{
		this.def = def;
	}

	void Awake()
	{
		spriteSrc = transform.FindChild("sp0").gameObject.GetComponent<SimpleSprite>();
		spriteDst = transform.FindChild("sp1").gameObject.GetComponent<SimpleSprite>();

		spriteDst.gameObject.SetActiveRecursively(false);

		// Both sprites use 512x512 on the Low layout and 1024x1024 otherwise, each taking sp1's
		// pixel region.
		var texSize = (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low) ?
			new Vector2(512.0f, 512.0f) : new Vector2(1024.0f, 1024.0f);

		spriteSrc.Setup(texSize.x, texSize.y, spriteDst.lowerLeftPixel, spriteDst.pixelDimensions);
		spriteDst.Setup(texSize.x, texSize.y, spriteDst.lowerLeftPixel, spriteDst.pixelDimensions);
		state = wait;
	}
	
	private void setAlpha(SimpleSprite sp, float alpha)
	{
		var c = sp.renderer.material.color;
		c.a = alpha;
		sp.renderer.material.color = c;
	}

	// Update is called once per frame
	void Update()
	{
		state.Invoke();
		setAlpha(spriteSrc, 1.0f);
		setAlpha(spriteDst, cur);
	}

	public void request(string texName)
	{
		var taskObject = new GameObject("loadingTask");
		var task = taskObject.AddComponent<LoginLoadingTask>();

		if(task != null)
		{
			task.setup(this, ++curLoadingId, texName);
		}
	}

	/// <summary>
	/// A texture that arrives mid-fade makes the current incoming texture the new base and restarts
	/// the fade from 0.
	/// </summary>
	public void setDestTexture(Texture dstTex)
	{
		cur = 0.0f;
		if(state == wait)
		{
			spriteDst.renderer.material.mainTexture = dstTex;
			spriteDst.gameObject.SetActiveRecursively(true);
			state = change;
		}
		else if(state == change)
		{
			spriteSrc.renderer.material.mainTexture = spriteDst.renderer.material.mainTexture;
			spriteDst.renderer.material.mainTexture = dstTex;
		}
	}

	public Texture getSrcTexture()
	{
		return spriteSrc.renderer.material.mainTexture;
	}

	private void change()
	{
		cur += def;
		if(cur >= 1.0f)
		{
			spriteSrc.renderer.material.mainTexture = spriteDst.renderer.material.mainTexture;
			spriteDst.gameObject.SetActiveRecursively(false);
			cur = 0.0f;
			state = wait;
		}
	}

	private void wait()
	{
	}
}
