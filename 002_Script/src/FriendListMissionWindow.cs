/*
 * Requests up to maxCount friends through getFindFriendsAndSend and shows them as a list whose
 * rows do nothing when tapped, with a message that includes how many came back. setup lays out the
 * button and a background tape, hides the list and sends the request. Close plays a sound before
 * closing; onClose does not.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class FriendListMissionWindow : WindowBase
{
	public FriendListObject friendListRoot_;
	public SpriteText msg_;

	private MessageTableAccessor msgTable_;

	/// <summary>
	/// Upper bound passed to the server, not a check on the reply's size.
	/// </summary>
	private const int maxCount = 8;
	private const int ButtonYLow_g = -194;
	private const int ButtonYMid_g = -229;

	private void Awake()
	{
		msgTable_ = Singleton<MessageTableAccessor>.Instance;
	}
	
	public override bool setup(WindowController.WindowParameter parameter)
	{
		SetupSp();
		friendListRoot_.gameObject.SetActiveRecursively(false);
		getSendData();
		return true;
	}

	private void SetupSp ()
	{
		if (ServiceLocator<Configs>.Instance.Layout != Configs.LayoutType.Low) {
			transform.FindChild ("friendButton_large").localPosition = new Vector3 (0.0f, ButtonYMid_g, 0.0f);
		}

		// The tape is sized to 1.5 times the screen on both axes; a 640x960 screen, for example,
		// gives 960x1440.
		GameObject tapeObj = (GameObject)Instantiate (SceneResources.load<GameObject> ("bgTape"));
		tapeObj.transform.parent = transform;
		tapeObj.transform.localPosition = Vector3.forward * 3f;

		SimpleSprite tape = tapeObj.GetComponent<SimpleSprite> ();
		tape.SetSize (ServiceLocator<Configs>.Instance.ScreenWidth * 1.5f, ServiceLocator<Configs>.Instance.ScreenHeight * 1.5f);
	}
	
	public void closeWindow()
	{
		StartCoroutine(close(0f));
	}

	private void getSendData()
	{
		ServiceLocator<RpcQueue>.Instance.reliable((sender) => {
			WebApiClient web = (WebApiClient)sender;
			web.getFindFriendsAndSend(maxCount, (result) => {
				if(result == null)
				{
					return;
				}

				// The tutorial flag is set for any non-null reply, even one with no entries.
				PoliticMissionManager.Instance.IsClearFriendTutorial = true;
				Hashtable hash = (Hashtable)result;
				List<FriendData> data = new List<FriendData>();
				// Each key becomes a friend id and each value that friend's Hashtable; the message
				// count is the number of entries built.
				foreach(DictionaryEntry p in hash)
				{
					FriendData friend = new FriendData(p.Key.ToString(), (Hashtable)p.Value, false);
					data.Add(friend);
				}
				createList(data);

				msg_.Text = string.Format(msgTable_.getMessage("FRIEND_MSG_AUTOSEND"), data.Count);

			} );
		} );
	}

	private void createList(List<FriendData> friendData)
	{
		friendListRoot_.gameObject.SetActiveRecursively(true);
		// Page buttons are hidden, and row buttons get an empty label and a handler that does
		// nothing.
		friendListRoot_.pageButtons_.SetActiveRecursively(false);
		friendListRoot_.createListObj(friendData, ()=>{
			friendListRoot_.settingButtonCallback(string.Empty, (data) => {
				return;
			} );
		} );
	}

	public void Close()
	{
		ServiceLocator<SoundPlayer>.Instance.sePlay("se005");
		closeWindow();
	}

	private void onClose()
	{
		closeWindow();
	}
}
