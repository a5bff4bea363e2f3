/*
 * Holds one player's friend data parsed from a server Hashtable through HashAccessor. The
 * constructor always reads the summary keys. When specific is true it also runs addSpecData on the
 * same table, which overwrites name_ from "username", fills the detail-only fields, and keeps the
 * summary status_ unless the detail status is non-empty.
 */
using System.Collections;
using UnityEngine;

/*
 * 取得友人情報
 */
public class FriendData {
	public string id_;				// 番号
	public string name_;			// 名前
	public string country_;			// 地域
	public int level_;				// レベル
	public string avatarId_;		// アバター
	public int avatarGrade_;		// アバターレアリティ
	public string status_;			// 状態(ok, receive/send)

	// 詳細情報のみ
	public int friend_;				// 友人数
	public string[] habitId_;		// 習慣
	public string introduction_;	// 自己紹介
	public string guild_;           // 組
	public string post_;            // 担当

	public int lastDate_;			// 最終ログイン

	public string officialRank_;	// ランキング称号
	public int kokudaka_;			// 石高

	/// <summary>
	/// Leaves every field at its default value.
	/// </summary>
	public FriendData() { }

	public FriendData(string id, Hashtable hash, bool specific)
	{
		try
		{
			HashAccessor accessor = new HashAccessor(hash);

			id_ = id;
			name_ = accessor.getString("name");
			country_ = accessor.getString("country");
			level_ = accessor.getInt("level");
			avatarId_ = accessor.getString("baseId");
			avatarGrade_ = accessor.getInt("grade");
			status_ = accessor.getString("status");

			if(specific) {
				addSpecData(hash);
			}

		}
		catch(System.InvalidCastException ice)
		{
			// The InvalidCastException reaches the caller; FriendListWindow.createPlayerData
			// catches it to skip that entry.
			throw ice;
		}
	}

	// 詳細なデータの追加
	public void addSpecData(Hashtable hash)
	{
		HashAccessor accessor = new HashAccessor(hash);

		name_ = accessor.getString("username");
		friend_ = accessor.getInt("friendCount");
		guild_ = accessor.getString("guildName");
		post_ = accessor.getString("post");
		lastDate_ = accessor.getInt("lastLogin");
		officialRank_ = accessor.getString("rank");
		kokudaka_ = accessor.getInt("kokudaka");

		string aboutStatus = accessor.getString("status");
		Debug.Log(status_);
		if(aboutStatus.Length > 0){
			status_ = aboutStatus;
		}
		Debug.Log(status_);
		// 自己紹介詳細取得
		Hashtable selfIntroduction = accessor.getHash("selfIntroduction");
		// selfIntroduction must hold "message" and a "habits" table keyed by the strings "0", "1"
		// and "2"; a missing key yields null and ToString then throws.
		introduction_ = selfIntroduction["message"].ToString();
		Hashtable habits = (Hashtable)selfIntroduction["habits"];
		habitId_ = new string[3];
		for (int i = 0; i < 3; i++)
		{
			habitId_[i] = habits[i.ToString()].ToString();
		}
	}
}
