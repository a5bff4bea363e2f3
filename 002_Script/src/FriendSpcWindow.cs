/*
 * Base for friend detail windows. setup hides sprite_ and runs the subclass hook, which calls
 * createSpecObj; that queues a profile request, parses the reply as detailed FriendData, and
 * instantiates the render prefab under sprite_. When rendering completes it calls createdCall,
 * shows sprite_ and sets endSetup_, and until then closeWindow in FriendWindow does nothing.
 */
using System.Collections;
using UnityEngine;

public abstract class FriendSpcWindow : FriendWindow
{
	public GameObject sprite_;	// 描画のためのオブジェ

	protected FriendData Data { get; set; }

	protected abstract void setupWindow(WindowController.WindowParameter winParam);

	/*
	 * ウィンドウ準備
	 */
	public override bool setup(WindowController.WindowParameter winParam)
	{
		sprite_.gameObject.active = false;
		setupWindow(winParam);

		return true;
	}

	/*
	 * 描画オブジェの作成完了時に呼ばれる関数
	 */
	virtual protected void createdCall(FriendData status) { }

	#region 友人詳細用の準備
	/*
	 * 描画オブジェ作成
	 */
	protected void createSpecObj(FriendData data)
	{
        ServiceLocator<RpcQueue>.Instance.reliable(new RpcQueue.Function((object sender) =>
        {
			/*
			 * 詳細情報を取得する
			 */
            WebApiClient webApi = (WebApiClient)sender;    // 通信用スクリプト
            webApi.getFriendProfile(data.id_, false, (object res) =>
            {
                FriendData friend = new FriendData(data.id_, (Hashtable)res, true);

				/*
				 * オブジェを作成し、描画を開始する
				 */
                var renderObj = (GameObject)Instantiate(SceneResources.load<GameObject>("renderFriendSpecObj"));
                renderObj.transform.parent = sprite_.transform;
                renderObj.transform.localPosition = Vector3.zero;
                renderObj.GetComponent<RenderedFriendSpecObj>().setting(friend, delegate()
                {
                    // createdCall runs before sprite_ appears, so subclasses can set titles and
                    // buttons while the window is still hidden.
                    createdCall(friend);
					/*
					 * このタイミングで登場
					 */
                    sprite_.gameObject.active = true;

                    endSetup_ = true;
                });
            });
        }));
	}
	#endregion
}
