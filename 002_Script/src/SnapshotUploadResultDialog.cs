/*
 * Shows the upload result. It stays in its sending state until sendEnd reports the outcome:
 * failure closes it, success shows successObj_ with the view and tweet actions. A mask touch
 * closes it only after a successful end. Both actions build their link from
 * ImageUploaderPreviewURL followed by the image id.
 */
using UnityEngine;
using System.Collections;

public class SnapshotUploadResultDialog : WindowBase
{
	//************************スクリプトアタッチ用*********************
	//送信中のオブジェクト、用意してください
	public GameObject sendingObj_;
	//送信中が終わったら切り替えます
	public GameObject successObj_;
	//************************スクリプトアタッチ用*********************
	//送信中であることを保証するフラグ
	bool isEnd_ = false;

	public GameObject twitterButton_;

	//SSBBSに行くときに使うID
	int imageId_ = -1;

	void Start()
	{
		// Positions the success view's infoLayout with the window camera.
		EZScreenPlacement placement = successObj_.transform.FindChild("infoLayout").GetComponent<EZScreenPlacement>();
		Camera cam = ServiceLocator<GloabalObjectRead>.Instance.WinCameraObject.camera;
		placement.SetCamera( cam );		
		placement.PositionOnScreen();
	}

	public override bool setup(WindowController.WindowParameter parameter)
	{

		GameObject bgTape = (GameObject)Instantiate(SceneResources.load<GameObject>("bgTape"));
		bgTape.transform.parent = transform;
		bgTape.transform.localPosition = Vector3.forward;
		bgTape.GetComponent<SimpleSprite>().SetSize(ServiceLocator<Configs>.Instance.ScreenWidth*1.5f, ServiceLocator<Configs>.Instance.ScreenHeight*1.5f);

		sendingObj_.SetActiveRecursively(true);
		successObj_.SetActiveRecursively(false);

		isEnd_ = false;

		// A mask touch closes the window only once isEnd_ is set, which happens only on success.
		setMaskCollisionCallback(delegate()
		{
			if(isEnd_)
			{
				StartCoroutine( "close", 0.0f );
			}
		});

		if (ServiceLocator<Configs>.Instance.IsNonPopupContainer)
		{
			// The tweet button is hidden when IsNonPopupContainer is set.
			twitterButton_.SetActiveRecursively(false);
		}
		return true;
	}

	public void sendEnd(bool success, int imageId)
	{
		// On failure the dialog closes at once and imageId_ keeps -1.
		if(!success)
		{
			StartCoroutine( "close", 0.0f );
			return;
		}
		
		imageId_ = imageId;

		isEnd_ = true;
		sendingObj_.SetActiveRecursively(false);
		
		//送信成功した時にボタンのGameObjectをSetActiveRecursively(true)します
		successObj_.SetActiveRecursively(true);
	}
	
	//送信してきた画像をブラウザで見る
	public void viewSnapshotBbs()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se078");
		string url = ServiceLocator<Configs>.Instance.ImageUploaderPreviewURL + imageId_;
		Configs.openURL( url );
	}

	//スクショ掲示板へのアップロードが終わった直後にそのデータをTwitterにする
	public void ssBbsTweet()
	{
		string url = ServiceLocator<Configs>.Instance.ImageUploaderPreviewURL + imageId_;

		UserStatus userStatus = Singleton<UserStatus>.Instance;
		MessageTableAccessor messageAcc = Singleton<MessageTableAccessor>.Instance;
		
		string message = string.Format (messageAcc.getMessage ("SYSTEM_MSG_UPLOADER_SSTWEET"),
		                                userStatus.Entry.userName_,
		                                userStatus.CurrentMapName,
		                                url);
		// Each newline becomes the three characters backslash, backslash, n before JSON encoding.
		message = message.Replace ("\n", "\\\\n");
		Debug.Log (message);
		
		Hashtable arg = new Hashtable(){{"text", message}};
		
        //Twitter呼び出し
		AppWrapper.ExternalCall("tweet", MiniJSON.JsonEncode(arg));
	}
}
