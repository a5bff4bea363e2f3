/*
 * Cross-fades a character image: the base sprite holds the current texture, and setNewTex puts the
 * next one on the top sprite and raises its alpha from 0 to 1. Each frame Update calls whichever
 * method the state delegate holds, wait or fade. When the fade ends, the new texture is copied to
 * the base and the top sprite is hidden.
 */
using UnityEngine;

public class NavigatorChangeBustUpFader : MonoBehaviour {
	public SimpleSprite baseSprite;
	public SimpleSprite topSprite;
	
	public void setSpeed(float speed) {
		this.speed = speed;
	}
	public void init(Texture2D tex) {
		SimpleSprite spBase = baseSprite.GetComponent<SimpleSprite>();
		SimpleSprite spTop = topSprite.GetComponent<SimpleSprite>();
		

		// Sprites are 1024 units at a 720-high screen. For example, a 1080-high screen gives
		// expand 1.5 and 1536 by 1536 sprites.
		float expand = ServiceLocator<Configs>.Instance.ScreenHeight / 720f;
		
		spBase.SetSize(1024 * expand, 1024 * expand);
		spTop.SetSize(1024 * expand, 1024 * expand);
		baseSprite.renderer.material.mainTexture = tex;
		topSprite.gameObject.SetActiveRecursively(false);
		
		state = wait;
	}
	
	public void setNewTex(Texture2D tex) {
		// If a fade is still running, its incoming texture is moved to the base first, so the
		// interrupted image stays visible behind the new one.
		if (state == fade) {
			baseSprite.renderer.material.mainTexture = topSprite.renderer.material.mainTexture;
		}
		topSprite.renderer.material.mainTexture = tex;
		topSprite.gameObject.SetActiveRecursively(true);
		
		topSprite.renderer.material.color = new Color(1f, 1f, 1f, 0);

		fadeStart();
	}
	
	private void fadeStart() {
		t = 0;
		state = fade;
	}
	
	private void fade() {
		// speed is in fades per second, so at the default of 3 a fade takes about a third of a
		// second.
		t += Time.deltaTime * speed;
		
		if (t >= 1f) {
			t = 1f;
			baseSprite.renderer.material.mainTexture = topSprite.renderer.material.mainTexture;
			topSprite.renderer.material.color = new Color(1f, 1f, 1f, 0f);
			topSprite.gameObject.SetActiveRecursively(false);
			state = wait;
		}else {
			topSprite.renderer.material.color = new Color(1f, 1f, 1f, t);
		}
	}
	
	private void wait() {
	
	}
	
	private delegate void State();
	private State state;
	
	private float t;
	private float speed = 3;
	
	void Start() {
		if (state == null) {
			state = wait;
		}
	}
	
	void Update() {
		state();
	}
}
