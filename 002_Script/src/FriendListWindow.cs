/*
 * Loads a friend list or search result through the reliable RpcQueue, turns each response entry
 * into a summary FriendData, and hands the list to a callback. friendList_ keeps display order
 * while dataList_ indexes the same objects by ID, and every response replaces both. Subclasses use
 * removeData to drop entries from both collections.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

// 友人リストウィンドウ
public abstract class FriendListWindow : FriendWindow
{
	public const string optionOk_g = "ok";
	public const string optionSend_g = "send";
	public const string optionReceive_g = "receive";

	public static readonly int viewMax_g = 8;

	protected List<FriendData> friendList_;						// 表示中のリスト
	private Dictionary<string, FriendData> dataList_;		// IDから情報を見つけるための登録

	public FriendListObject friendListRoot_;		// 友人選択ボタンを表示するルートオブジェ

	public SpriteText headCount_;		// リスト人数表記

	private int pageNo_ = 0;            // ページ番号

	protected abstract void setupWindow(WindowController.WindowParameter winParam);
	// 指定した情報を削除してリストを更新する
	public abstract void removeAndRefresh(params FriendData[] removeDatas);  

	/*
	 * ウィンドウ準備
	 */
	public override bool setup(WindowController.WindowParameter winParam)
	{
		setBgTape();
		headCount_.Text = string.Empty;
		setupWindow(winParam);
		return true;
	}

	/*
	 * サーバーから友人リスト取得
	 */
	protected void getFriendData(string option, Callback callback) // option指定により、取得するリストが変化
	{
        ServiceLocator<RpcQueue>.Instance.reliable(new RpcQueue.Function((object sender) =>
        {
            WebApiClient webApi = (WebApiClient)sender;    // 通信用スクリプト
            webApi.getFriends(option, (object result) =>
            {
                if (result == null)
                {
                    Debug.Log("error ");
                    return;
                }
				// 破棄済みなら何もしない
                if (this == null)
                {
                    // Unity's overloaded equality makes a destroyed window compare equal to null,
                    // so a response that arrives after the window is gone is dropped here.
                    return;
                }

                createPlayerData((Hashtable)result);
                // コールバックがあるならば、友人情報リストを渡して実行
                if (callback != null)
                {
                    // The callback receives friendList_ itself, not a copy, so later removeData
                    // calls change the list it was given.
                    callback(friendList_);
                }
            });
        }));
	}
	/*
	 * 検索を行い、取得した友人リストを返す
	 */
	protected void getFindData(string type, Hashtable conditions, Callback callback)
	{
		foreach (DictionaryEntry cEntry in conditions)
		{
			Debug.Log("key..." + cEntry.Key.ToString() + "  value..." + cEntry.Value.ToString());
		}

        ServiceLocator<RpcQueue>.Instance.reliable(new RpcQueue.Function((object sender) =>
        {
            WebApiClient webApi = (WebApiClient)sender;    // 通信用スクリプト
            webApi.findFriends(type, conditions, (object result) =>
            {
                if (result == null)
                {
                    Debug.Log("error ");
                    return;
                }

                if (this == null)
                {
                    return;
                }

                // Search results go through the same parsing as getFriendData, so they also
                // replace the current list and ID index.
                createPlayerData((Hashtable)result);
                if (callback != null)
                {
                    callback(friendList_);
                }
            });
        }));
	}

	/*
	 * レスポンス（ID と プレイヤー情報）からリストを作成する
	 */
	private void createPlayerData(Hashtable table)
	{
		// Both collections are rebuilt from scratch, so nothing from an earlier response survives.
		friendList_ = new List<FriendData>();
		dataList_ = new Dictionary<string, FriendData>();
		foreach (DictionaryEntry cPlayerData in table)
		{
            FriendData playerData;
            try {
                // The Hashtable cast is inside the try, so an entry whose value is not a table, or
                // whose fields fail to cast in FriendData, is logged and skipped rather than
                // aborting the whole list.
                playerData = new FriendData(cPlayerData.Key.ToString(), (Hashtable)cPlayerData.Value, false);
            }
            catch (InvalidCastException) {
                Debug.LogWarning("Invalitt player : " + cPlayerData.Key);
                continue;
            }
            
            friendList_.Add(playerData);							// 友人追加
            dataList_.Add(playerData.id_, playerData);	// キーを追加
		}
	}

	/*
	 * 指定した情報を削除する
	 * 引数：削除する情報	params FriendData
	 */
	protected void removeData(params FriendData[] removeDatas)
	{
		foreach(FriendData rm in removeDatas) { // 指定の各要素に対応して、
			if (dataList_.ContainsKey(rm.id_)) { // キーが存在していた場合
				// The instance is looked up through dataList_ because FriendData does not override
				// Equals, so List.Remove compares references; passing rm directly would miss if
				// the caller holds a different object with the same ID. IDs not in the current
				// list are ignored.
				friendList_.Remove(dataList_[rm.id_]);
				dataList_.Remove(rm.id_);
			}
		}
	}

	// コールバックの型
	protected delegate void Callback(List<FriendData> list);
}
