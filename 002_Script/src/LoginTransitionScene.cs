/// <summary>
/// Controls one login transition with a delegate state machine. Start looks up LoginEnvironment; if
/// the object or the component is missing, it logs a warning and returns without setting a state.
/// init waits for ready() and starts a fade-in. idle waits for setNext to give a non-empty name.
/// fadeOut starts a fade-out and a timer. After the timer, loadNext instantiates the prefab of that
/// name from SceneResources, and finalize destroys this GameObject.
/// </summary>
public class LoginTransitionScene : UnityEngine.MonoBehaviour {
	// state machine
	private LoginTransitionScene.State state;
	/// <summary>
	/// An empty string means no next transition has been requested, and idle compares against it.
	/// </summary>
	private string nextTransitionName = "";
	public bool bReady = false;
	private LoginEnvironment env = null;

	public float fadeInTime = 1f;
	public float fadeOutTime = 1f;	
	private float elapsedFadeOut = 0f;
	delegate void State();
	
	public void ready(){
		bReady = true;
	}
	
	public void setNext(string next) {
		nextTransitionName = next;
	}
	
	// Use this for initialization
	private void Start () {
		// Find Environment
		UnityEngine.GameObject envObject = UnityEngine.GameObject.Find("LoginEnvironment");
		if(envObject == null) {
			LoginDebug.LogWarning("can not find LoginEnvironment game object.");
			return;
		}
		
		// Find Environment Script
		env = envObject.GetComponent<LoginEnvironment>();
		if( env == null ) {
			LoginDebug.LogWarning("can not find LoginEnvironment component in gameobject.");
			return;
		}
		
		LoginDebug.Log ( "-> init" ) ;
		state = new LoginTransitionScene.State(init);
	}

	// Update is called once per frame
	private void Update () {
		state();
	}

	private void setReady() {
		bReady = true;
	}

	private void setNextTransitionName(string nextName) {
		nextTransitionName = nextName;
	}

	private void init() {
		if(bReady == true) {
			if( fadeInTime > 0f ) {
				// Passes 1/fadeInTime, so 0.5 s gives 2. A fade time of zero or less skips the
				// call and the division.
				env.setFade(0f, 1f/fadeInTime);
			}
			state = new LoginTransitionScene.State(idle);
			LoginDebug.Log ( "init -> idle" ) ;
		}
	}
	
	private void idle() {
		// event
		if(nextTransitionName != "") {
			state = new LoginTransitionScene.State(fadeOut);
			LoginDebug.Log ( "idle -> fadeOut" ) ;
		}
	}

	private void fadeOut() {
		if( fadeOutTime > 0f ) {
			env.setFade(1f, 1f/fadeOutTime);
		}
		state = new LoginTransitionScene.State(loadNext);
		LoginDebug.Log ( "fadeOut -> loadNext" ) ;
		// The timer is set to the fade-out length, so loadNext waits that long before loading.
		elapsedFadeOut = fadeOutTime;
	}

	private void loadNext() {
		// With fadeOutTime 1 at 60 fps, the timer is lowered for about 60 frames before the next
		// prefab loads.
		if(elapsedFadeOut <= 0f) {
			UnityEngine.GameObject nextPrefab = SceneResources.load<UnityEngine.GameObject>(nextTransitionName);
			// A missing prefab is only logged, and the machine still moves on to finalize.
			if ( nextPrefab == null ) {
				LoginDebug.LogWarning ( "next transition [" + nextTransitionName + "] was not found in Project" ) ;
			} else {
				UnityEngine.GameObject nextScene = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(nextPrefab);
				nextScene.name = nextTransitionName;
			}
			
			LoginDebug.Log ( "loadNext -> finalize" ) ;
			state = new LoginTransitionScene.State(finalize);
		} else {
			elapsedFadeOut -= UnityEngine.Time.deltaTime;
		}
	}

	private void finalize() {
		UnityEngine.Object.Destroy(this.gameObject);
		// Destroy takes effect at the end of the frame. Switching to end means any later Update
		// call does nothing.
		state = new LoginTransitionScene.State(end);
		LoginDebug.Log ( "finalize -> end" ) ;
	}

	private void end() {
	}
}
