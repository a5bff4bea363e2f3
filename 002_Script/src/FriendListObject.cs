/*
 * Builds a paged, horizontal list of friend entries and matching select buttons under a list
 * sprite. createListObj stores the data and starts a coroutine that creates one rendered entry per
 * slot and waits until every entry reports it has finished. It then creates or refreshes the
 * buttons and the first/prev/next/last page buttons. Page navigation changes nowPage_ and reruns
 * the coroutine from that page's first index. reset destroys buttons and entries so a new list can
 * be built, and settingButtonCallback only touches buttons that already exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendListObject : MonoBehaviour {
	private GameObject renderObj_;
	private GameObject buttonObj_;

	//表示Idの初め
	private int startId;
	//List<playerData> の格納
	private List<FriendData> playerDatas_;
	//SelectButtonの格納
	private List<FriendSelectButton> buttons_;
	/// <summary>
	/// Horizontal spacing between neighbouring slots; entries and buttons are both spaced by this
	/// value around x = 0.
	/// </summary>
	public static readonly float ListObjWidth = 206.0f;
	private const int ListBaseX_g = -12;
	private const int ListBaseY_g = 17;
	//ボタンのY軸
	private const int SelectBaseYLow_g = -59;
	private const int SelectBaseYMid_g = -79;

	public GameObject pageButtons_;
	//リストスプライト
	public GameObject sprite_;

	public UIButton nextPage_;
	public UIButton lastPage_;
	public UIButton prevPage_;
	public UIButton firstPage_;
	private int nowPage_;
	private int maxPage_;
	public int pageViewMax_;

	private GameObject renderObjectRoot_;

	private int renderCount_;

	private float selectBaseY_;

	void Awake(){
		renderObj_ = SceneResources.load<GameObject>("renderFriendListObj");
		buttonObj_ = SceneResources.load<GameObject>("selectButton");
		buttons_ = new List<FriendSelectButton>();
		pageButtons_.SetActiveRecursively(false);
		// The low layout places the select buttons higher (-59) than other layouts (-79).
		if(ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low){
			selectBaseY_ = SelectBaseYLow_g;
		}else{
			selectBaseY_ = SelectBaseYMid_g;
		}
		transform.FindChild("listSprite").localPosition = new Vector3(ListBaseX_g,ListBaseY_g,0.0f);
	}

	void OnDestroy(){
		stopSnapshotCreate ();
		// Stops loading on every RenderedFriendListObj found in the scene, not only on those under
		// this list.
		RenderedFriendListObj[] objs = FindSceneObjectsOfType (typeof(RenderedFriendListObj))as RenderedFriendListObj[];
		if (objs != null && 0 < objs.Length) {
			for (int i=0;i<objs.Length;i++) {
				objs[i].stopLoad ();
			}
		}
	}

	public void createListObj(List<FriendData> datas , Callback callback){
		// Null or empty data hides the list sprite but still invokes the callback, so the caller's
		// setup can finish.
		if (datas == null || datas.Count == 0) {
			sprite_.gameObject.active = false;
			if (callback != null) {
				callback ();
			}
			return;
		}
		playerDatas_ = datas;
		// Zero-based index of the last page, e.g. 7 entries with pageViewMax_ 3 gives (7-1)/3 = 2,
		// so pages 0 to 2.
		maxPage_ = (datas.Count-1)/pageViewMax_;
		StartCoroutine(createListObj (0, 0, callback));
	}

	private IEnumerator createListObj(int start,int page,Callback callback){
		int renderCount = ++renderCount_;
		pageButtons_.SetActiveRecursively (false);
		foreach(FriendSelectButton button in buttons_){
			button.gameObject.SetActiveRecursively(false);
		}
		startId = start;
		int count = 0;
		// The slot count per page is capped at pageViewMax_, and a shorter list gets one slot per
		// entry.
		if (playerDatas_.Count > pageViewMax_) {
			count = pageViewMax_;
		}else{
			count = playerDatas_.Count;
		}
		// viewCount is fixed by the first build and kept for later pages until reset sets it back
		// to -1.
		if (viewCount < 0) {
			viewCount = count;
		}

		GameObject renderRoot = sprite_.gameObject;
		int endCount = 0;
		for (int i=0; i<count; i++) {
			GameObject go = Instantiate(renderObj_)as GameObject;
			go.transform.parent =  renderRoot.transform;
			// Centres the row on x = 0: with 3 slots, i = 0, 1 and 2 land at -206, 0 and 206.
			go.transform.localPosition = Vector3.right*(ListObjWidth*(i-count/2.0f+0.5f));
			RenderedFriendListObj renderedObj = go.GetComponent<RenderedFriendListObj>();
			// Slots past the end of the data, as on a partly filled last page, get null data but
			// still count toward endCount.
			if(startId+i < playerDatas_.Count){
				renderedObj.setPlayerData(playerDatas_[startId+i],delegate() {
					++endCount;
				});
			}else{
				renderedObj.setPlayerData(null,delegate() {
					++endCount;
				});
			}
		}
		renderObjectRoot_ = renderRoot;
		// Each entry's callback increments endCount, so buttons are set up only after all count
		// entries have finished.
		while (endCount < count) {
			yield return null;
		}
		setButton ();
		if (callback != null) {
			callback ();
		}
	}

	private void setButton(){

		// Buttons are instantiated only on the first build after reset and are reused for later
		// pages.
		if (buttons_.Count == 0) {
			for (int i=0;i<viewCount;i++) {
				GameObject button = Instantiate(buttonObj_)as GameObject;
				button.transform.parent = transform;
				button.transform.localPosition = new Vector3(ListObjWidth*(i-viewCount/2.0f+0.5f),selectBaseY_,-0.1f);
				buttons_.Add(button.GetComponent<FriendSelectButton>());
			}
		}

		for(int i=0;i<viewCount;i++){
			buttons_[i].gameObject.SetActiveRecursively(true);
			// Buttons for slots without data are disabled and keep whatever PlayerData they held
			// before.
			if(startId+i<playerDatas_.Count){
				buttons_[i].PlayerData = playerDatas_[startId+i];
				buttons_[i].setEnable(true);
			}else{
				buttons_[i].setEnable(false);
			}
		}
		updatePageButton ();
	}

	public void settingButtonCallback(string text , FriendSelectButton.Callback callback){
		foreach(FriendSelectButton button in buttons_){
			button.Text = text;
			// An empty label disables every button, although each one still receives the callback.
			if(text.Length == 0){
				button.setEnable(false);
			}
			button.setCallback(callback);
		}
	}

	private int viewCount = -1;
	public void reset(){
		foreach(FriendSelectButton button in buttons_){
			Destroy(button.gameObject);
		}
		buttons_.Clear();

		// When no list has been built yet, this returns before startId, viewCount and nowPage_ are
		// reset.
		if (null == renderObjectRoot_) {
			return;
		}
		foreach(Transform child in renderObjectRoot_.transform){
			Destroy(child.gameObject);
		}

		startId = 0;
		viewCount = -1;
		nowPage_ = 0;
	}

	/// <summary>
	/// There is no range check here; updatePageButton disables next/last on the final page and
	/// prev/first on page 0.
	/// </summary>
	public void nextPage(){
		++nowPage_;
		refreshPage ();
	}
	public void lastPage(){
		nowPage_ = maxPage_;
		refreshPage ();
	}
	public void prevPage(){
		--nowPage_;
		refreshPage ();
	}
	public void firstPage(){
		nowPage_ = 0;
		refreshPage ();
	}

	private void updatePageButton(){
		// The page buttons appear only when the data does not fit on one page.
		if (playerDatas_.Count > pageViewMax_) {
			pageButtons_.SetActiveRecursively(true);
		} else {
			pageButtons_.SetActiveRecursively(false);
		}

		if (nowPage_ == 0) {
			prevPage_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			firstPage_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		} else {
			prevPage_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			firstPage_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
		if (nowPage_ == maxPage_) {
			nextPage_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			lastPage_.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		} else {
			nextPage_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
			lastPage_.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}

	private void stopSnapshotCreate(){
		StopCoroutine ("createListObj");
		if (null == renderObjectRoot_) {
			return;
		}
		foreach(Transform child in renderObjectRoot_.transform){
			Destroy(child.gameObject);
		}
	}

	private void refreshPage(){
		stopSnapshotCreate();
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		// A page starts at viewCount * nowPage_, e.g. page 2 with 3 slots starts at index 6. No
		// callback is passed, so the button labels and handlers are not applied again.
		StartCoroutine(createListObj ((viewCount*nowPage_),nowPage_,null));
	}

}
