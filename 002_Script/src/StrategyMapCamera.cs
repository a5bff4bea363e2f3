/*
 * Adapts PoliticMapCamera to the strategy map. It replaces the zoom limits after base start, sets
 * the swipe area and starting position, and on each execute tick either zooms and fades building
 * details by zoom level or swipes when the pointer is not over UI. The position is then clamped to
 * the map.
 */
using UnityEngine;
using System.Collections.Generic;

public class StrategyMapCamera : PoliticMapCamera
{
	public Strategy strategy_;

	/// <summary>
	/// Zoom range, also used by showHideMapDetail to turn zoom into a detail alpha.
	/// </summary>
	public float strategyOrthoMin_ = 360.0f;
	public float strategyOrthoMax_ = 720.0f;
		
	protected override void Start()
	{
		base.Start();
		// Set after base.Start so these limits overwrite whatever the base set.
		orthoMin_ = strategyOrthoMin_;
		orthoMax_ = strategyOrthoMax_;
	}
		
	protected override void setup()
	{	
		// シーン初期化時処理
		//マップ全体
		swipeSize_ = new Rect(0f,-2048f,1280f,4096f);
		yOffset_  = 0.0f;
		// カメラの位置
		lookAtOffset_	= new Vector3(0.0f,0.0f,0.0f);
		// Starts 300 units below the look-at point and cameraDistance_ back.
		this.transform.localPosition = lookAtOffset_ + new Vector3(0, -300.0f, -cameraDistance_);
		Zoom = false;
	}

	protected override void execute()
	{
		MousePosition2WorldPosition();
		isMove_ = false;
		if(isZoom_){
			ZoomCamera();

			// バトルやUnionやalliance詳細が見えたり見えなくなったり。
			showHideMapDetail();
		}
		else{
			if (!UIManager.instance.DidAnyPointerHitUI ())
				isMove_ = swipe();
		}
		checkRange();
	}

	/// <summary>
	/// X is clamped to 1280 minus half the visible width (orthographicSize times aspect), e.g. size
	/// 360 at aspect 16/9 gives half width 640 and x in [-640, 640]; if that range is empty x is
	/// fixed at 0.
	/// </summary>
	protected override void checkRange()
	{
		Vector3 pos = this.transform.localPosition;
		float moveX = pos.x;
		float moveY = pos.y;
		float moveZ = pos.z;
		
		float MIN_X = -1280f + camera.orthographicSize * camera.aspect;
		float MAX_X =  1280f - camera.orthographicSize * camera.aspect;
		
		//マップの横幅がスクリーンの幅以下なら中心で固定する
		if(MIN_X >= MAX_X)
		{
			moveX = 0.0f;
		}
		else if(moveX < MIN_X)
		{
			moveX = MIN_X;
		}
		else if(moveX > MAX_X)
		{
			moveX = MAX_X;
		}
		
		float albedo = 0.0f*(50-heightNum_);
		
		if(MIN_X >= MAX_X)
		{
			moveY = MAX_X;
		}
		else if(moveY < MIN_X)
		{
			moveY = MIN_X;
		}
		else if(moveY > MAX_X)
		{
			moveY = MAX_X;
		}
		
		transform.localPosition = new Vector3(moveX, moveY, moveZ);
	}


	/// <summary>
	/// Maps zoom to detail alpha: size 360 gives 1, 720 gives 0, 540 gives 0.5, so zooming in shows
	/// more detail. Sizes outside the range are not clamped here.
	/// </summary>
	protected void showHideMapDetail()
	{
		float orthoSize = camera.orthographicSize;
		float alpha = (orthoSize - strategyOrthoMin_)/(strategyOrthoMax_ - strategyOrthoMin_);
		float showHideValue = 1.0f - alpha;
		
		Dictionary<uint, StrategyBuildingIcon> lists = strategy_.map_.buildingIconList_.buildingLists_;
		foreach(KeyValuePair<uint, StrategyBuildingIcon> kvp in lists)
		{
			kvp.Value.SetMapDetailAlpha(showHideValue);
		}
	}
}
