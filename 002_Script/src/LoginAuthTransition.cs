/// <summary>
/// Runs a small state machine from Update. Start leaves the state at notAuthentic, so on the first
/// frame the linked LoginTransitionScene is given nextName through setNext, and the machine then
/// idles in end. The authentic state instead asks StreamingSceneChanger to process "politic".
/// </summary>
public class LoginAuthTransition : UnityEngine.MonoBehaviour {
	public LoginTransitionScene transisition;
	public string nextName;
	
	private LoginAuthTransition.State state;
	delegate void State();
	
	void Start () {
		
		LoginDebug.Log ( "LoginAuthTransition" ) ;
		
		state = new LoginAuthTransition.State(wait);
		
		state = new LoginAuthTransition.State(notAuthentic);
	}
	
	private void wait() {
	}
	
	private void authentic() {
		ServiceLocator<StreamingSceneChanger>.Instance.process( "politic", 0.5f, null ) ;
		state = new LoginAuthTransition.State(end);
	}
	
	private void notAuthentic() {
		transisition.setNext(nextName);
		state = new LoginAuthTransition.State(end);
	}
	private void end() {
	}
	
	// Update is called once per frame
	void Update () {
		state();
	}
}
