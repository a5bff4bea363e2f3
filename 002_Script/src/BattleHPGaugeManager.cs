/*
 * Scales two HP gauge objects in the scene by each side's current-to-maximum HP ratio and tints
 * them. A delegate state machine driven by Update first looks the gauges up by name, retrying
 * every 0.3 seconds until both are found, and then redraws them every frame. Index 0 drives the
 * left gauge and index 1 the right one. The setters only store values, and the next frame applies
 * them.
 */
using UnityEngine;

public class BattleHPGaugeManager : MonoBehaviour {
	private GameObject gauge_L;
	private GameObject gauge_R;
	private long[] maxHP = new long[2]{1000, 1000};
	private long[] curHP = new long[2]{1000, 1000};
	private Color[] colors = new Color[]{new Color(1, 1, 1, 1), new Color(1, 1, 1, 1)};

	private State state;
	private delegate void State();

	private float elapsed = 2f;

	void Start () {
		this.state = new State(this.search);
	}
	void Update () {
		this.state();
	}

	/** HPの最大値をセット */
	public void setMaxHP(int target, long hp){
		if(hp <= 0)	hp = 1; //0除算でエラーが出たの暫定対策
		this.maxHP[target] = hp;
	}
	/** HPの最大値を取得 */
	public long getMaxHP(int target){
		return this.maxHP[target];
	}

	public void setHP(int target, long hp){
		// Clamps HP into the range 0 to maxHP so the gauge scale stays between 0 and 1. For
		// example, 1200 with a max of 1000 becomes 1000, which is full width.
		if(hp > maxHP[target])
			hp = maxHP[target];
		if(hp < 0)
			hp = 0;

		this.curHP[target] = hp;
	}

	public void setColor(int target, Color color){
		this.colors[target] = color;
	}

	public void search(){
		if(this.gauge_L == null){
			this.gauge_L = GameObject.Find("Gauge_L_001");
		}
		if(this.gauge_R == null)
		{
			this.gauge_R = GameObject.Find("Gauge_R_001");
		}

		if(this.gauge_L != null && this.gauge_R != null)
		{
			this.state = new State(this.updateState);
		}
		else
		{
			this.elapsed = 0.3f;
			this.state = new State(this.wait);
		}
	}
	private void wait(){
		this.elapsed -= Time.deltaTime;
		if(this.elapsed <= 0){
			this.state = new State(this.search);
		}
	}
	public void updateState(){
		if(gauge_L != null && gauge_R != null){
			gauge_L.transform.localScale = new Vector3((float)this.curHP[0] / maxHP[0], 1, 1);
			gauge_L.renderer.material.color = colors[0];

			gauge_R.transform.localScale = new Vector3((float)this.curHP[1] / maxHP[1], 1, 1);
			gauge_R.renderer.material.color = colors[1];

		}
	}
}
