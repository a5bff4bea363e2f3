/*
 * Moves one walker sprite from an exit building toward an enter building on the strategy map. It
 * fades the walker in, moves it, and fades it out near the destination. setup places the walker at
 * the exit position plus a shared base offset plus a random sideways offset perpendicular to the
 * path. Update steps it along the normalized direction, picks a walk animation through setMoveData
 * and calcAnimation, and advances the fade state machine. The object destroys itself when either
 * building disappears or when the fade-out reaches zero.
 */
using UnityEngine;

public class StrategyPeople : MonoBehaviour
{
	/// <summary>
	/// Alpha changes by this much per second, so a full fade takes 0.2 s.
	/// </summary>
	private const float deltaFade_					= 5.0f;		// フェードイン、アウトの速度
	/// <summary>
	/// Fade-out starts once the walker is within this distance of the full exit-to-enter length.
	/// </summary>
	private const float beginAlphaFadePriorDistance_ = 20.0f;	// 移動終了時にフェードアウトを開始する前に離す距離
	
	public struct PeopleParam {
		public string prefabName_;
		public int peopleType_;
		public float yOffset_;
		public float speed_;
		
		public PeopleParam( string prefabName, int peopleType, float yOffset, float speed )
		{
			prefabName_ = prefabName;
			peopleType_ = peopleType;
			yOffset_ = yOffset;
			speed_ = speed;
		}
	}

	public StrategyBuildingIcon exitBuilding_;
	public StrategyBuildingIcon enterBuilding_;
	public int index_;
	public int peopleType_;
	public float speed_;
	public float zPos;
	
	private float timer_;
	private float stopTimer_;
	
	private enum FadeState
	{
		FadingIn,
		Moving,
		FadingOut,
		NextWait
	}
	
	private float			fadeAlpha_ = 0.0f;
	private FadeState	fadeState_ = FadeState.FadingIn;
	/// <summary>
	/// Static and shared by every walker. It also sets the depth base used in calcAnimation.
	/// </summary>
	private static Vector3	baseTileOffset_ = new Vector3( 0.0f, 20.0f, -20.0f );
	private Vector3	individualTileOffset_ = Vector3.zero;	// 個別のタイルOffset
	private Vector3	facingFrontOffset_ = new Vector3( 0.0f, 0.0f, -1.0f );	// 手前向き方向Offset
	private Vector3	facingBackOffset_ = new Vector3( 0.0f, 0.0f, -2.0f );	// 奥向き方向Offset
	
	public float					minIndividualOffsetDistance_ = 5.0f;
	public float					maxIndividualOffsetDistance_ = 20.0f;

	public Vector3 dir_;
	private string animName_;
	
	/// <summary>
	/// A static counter shared by all instances. It increases on every setup and is never reset.
	/// </summary>
	private static int uniqueId_ = 0;
	
	public void setup(StrategyBuildingIcon exitBuilding,StrategyBuildingIcon enterBuilding,PeopleParam param ,float walkSpeed) {
		exitBuilding_ = exitBuilding;
		enterBuilding_ = enterBuilding;
		
		Vector3 exitPos = exitBuilding_.gameObject.transform.position;
		Vector3 enterPos = enterBuilding_.gameObject.transform.position;
		// The z component is dropped so the path lies in the map plane. Crossing it with (0,0,-1)
		// gives the in-plane perpendicular, for example direction (1,0,0) gives (0,1,0).
		Vector3 dir = new Vector3( enterPos.x - exitPos.x, enterPos.y - exitPos.y, 0 );
		dir.Normalize();
		Vector3 front = new Vector3( 0.0f, 0.0f, -1.0f );
		Vector3 upDown = Vector3.Cross(dir,front);
		upDown.Normalize();
		
		fadeAlpha_ = 0;
		setAlpha(fadeAlpha_);
		fadeState_ = FadeState.FadingIn;
		
		// A random distance from 5 to 20 with the default fields, applied along the perpendicular.
		// This keeps walkers on the same path from overlapping.
		float individualOffsetDistance = Random.Range( minIndividualOffsetDistance_, maxIndividualOffsetDistance_ );
		individualTileOffset_ = individualOffsetDistance * upDown;
		
		// 一意なIndex
		index_ = uniqueId_++;
		// タイプ
		peopleType_ = param.peopleType_;
		// スピード
		speed_ = param.speed_;
		
		// This overwrites the value taken from param, so the final speed is walkSpeed plus a
		// random 0 to 0.2.
		speed_ = walkSpeed + Random.Range( 0.0f, 0.2f );

		transform.localPosition = exitBuilding_.gameObject.transform.position + baseTileOffset_ + individualTileOffset_;
		transform.localRotation = Quaternion.Euler(0,0,0);
	}

	// Use this for initialization
	void Start () {
		timer_ = 0;
	}
	
	void Update () {
		if (exitBuilding_ == null || enterBuilding_ == null) {
			Destroy(this.gameObject);
			return;
		}
		timer_ += Time.deltaTime;
		
		Vector3 exitPos = exitBuilding_.gameObject.transform.position;
		Vector3 enterPos = enterBuilding_.gameObject.transform.position;
		// zPos enters the vector before normalization, so a nonzero zPos shortens the in-plane
		// step. The step is not scaled by deltaTime, so speed_ is measured in units per frame.
		dir_ = new Vector3( enterPos.x - exitPos.x, enterPos.y - exitPos.y, zPos);
		dir_.Normalize();
		dir_ *= speed_;
		transform.localPosition += dir_;
		
		setMoveData(dir_);
		
		// フェードシーケンス
		switch (fadeState_) {
		case FadeState.FadingIn : // フェードイン
			fadeAlpha_ += Time.deltaTime * deltaFade_;
			if (fadeAlpha_ >= 1.0f) {
				fadeAlpha_ = 1.0f;
				fadeState_ = FadeState.Moving;
			}
			setAlpha (fadeAlpha_);
			break;
		case FadeState.Moving : // 移動中
			{
				Vector3 exitToTarget = enterPos - exitPos;
				Vector3 distanceToExit = transform.position - (exitPos + baseTileOffset_ + individualTileOffset_);
				distanceToExit.z = 0.0f;
				// Compares the planar distance covered from the start point with the path length
				// minus 20. For buildings 100 apart, fade-out begins after 80 units.
				if ( distanceToExit.magnitude > exitToTarget.magnitude - beginAlphaFadePriorDistance_ ) {
					fadeState_ = FadeState.FadingOut;
				}
			}
			break;
		case FadeState.FadingOut : // フェードアウト
			fadeAlpha_ -= Time.deltaTime * deltaFade_;
			if (fadeAlpha_ <= 0.0f ) {
				fadeAlpha_ = 0.0f;
				// Destroy takes effect at the end of the frame. The alpha is still applied below
				// in this frame.
				Destroy(this.gameObject);
				fadeState_ = FadeState.NextWait;
			}
			setAlpha (fadeAlpha_);
			break;
		case FadeState.NextWait: // 次のスポーンまで待つ
			if ( Random.Range(1, 100) == 1 ) {
				resetMoveData();
				fadeState_ = FadeState.FadingIn;
			}
			break;
		}
		
	}
	
	private void setStopAnimation()
	{
		PackedSprite pps = GetComponent<PackedSprite>();
		if (null != pps) {
			animName_ = peopleType_.ToString("D3") + "_Stop";
			pps.PlayAnim(animName_);
		}
	}
	
	private struct PeopleAnimOne
	{
		public float rotY_;
		public string name_;
		
		public PeopleAnimOne( float rotY, string name )
		{
			rotY_ = rotY;
			name_ = name;
		}
	}

	private void calcAnimation(Vector3 dir) {
		float dirx = Mathf.Abs(dir.x);
		float diry = Mathf.Abs(dir.y);
		
		// The front-right animation is the default when the direction is zero. The D3 format pads
		// the type to three digits, for example type 1 gives "001".
		PeopleAnimOne animOne = new PeopleAnimOne(0,peopleType_.ToString("D3") + "_WalkFrontRight");
		
		Vector3 pos = transform.localPosition;
			
		if ((dirx != 0) || (diry != 0))
		{
			// A positive y picks the back animations and any other y picks the front ones. When x
			// is exactly 0, neither branch matches and front-right stays.
			if( dir.y > 0 ) {
				if( 0 < dir.x ) { animOne = new PeopleAnimOne(0, peopleType_.ToString("D3") + "_WalkBackRight" ); }
				else if( 0 > dir.x ) { animOne = new PeopleAnimOne(0, peopleType_.ToString("D3") + "_WalkBackLeft" ); }
			}
			else {
				if( 0 < dir.x ) { animOne = new PeopleAnimOne(0, peopleType_.ToString("D3") + "_WalkFrontRight" ); }
				else if( 0 > dir.x ) { animOne = new PeopleAnimOne(0, peopleType_.ToString("D3") + "_WalkFrontLeft" ); }
			}
		}
		
		
		// Depth follows screen height. At y = 500, z = -20 - 1 + 0.5 = -20.5, so walkers higher on
		// the map get a larger z.
		pos.z = baseTileOffset_.z - 1 + (transform.position.y / 1000.0f);
		
		transform.localPosition = pos;
		
		
		PackedSprite pps = GetComponent<PackedSprite>();
		if (null != pps) {
			AnimationEx ao = pps.GetCurAnim();
			// The animation restarts only when its name changes, so the current walk cycle is not
			// reset every frame.
			if (ao.name != animOne.name_) {
				animName_ = animOne.name_;
				pps.PlayAnim(animOne.name_);
			}
		}
		
		// Every case above uses rotY 0, so this always resets the rotation.
		transform.localRotation = Quaternion.Euler(0,animOne.rotY_,0);
	}
	
	private struct PeopleMoveData
	{
		public PoliticConnectBase.flagStopDir flag_;
		public Vector3 move_;
		
		public PeopleMoveData( PoliticConnectBase.flagStopDir flag,Vector3 move )
		{
			flag_ = flag;
			move_ = move;
		}
	}

	private void setMoveData(Vector3 dir) {
		dir_ = dir * speed_;
		calcAnimation(dir);
	}
	
	private void resetMoveData() {
		// Moves the walker back to its start point, using the same offsets as setup.
		transform.localPosition = exitBuilding_.gameObject.transform.position + baseTileOffset_ + individualTileOffset_;
	}

	private void setAlpha(float alpha) {
		Color color = renderer.material.color;
		color.a = 1.0f;
		renderer.material.color = color;
	}
}
