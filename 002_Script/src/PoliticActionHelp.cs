/*
 * Shows the building count label as the current total over the building limit, for example 3/10,
 * and rewrites the text only when the total changes.
 */
using UnityEngine;

/// <summary>
/// 政治画面でのアクションヘルプ
/// </summary>
public class PoliticActionHelp : MonoBehaviour
{
	/// <summary>
	/// Starting at -1, which no real count matches, makes the first frame with a SpriteText write
	/// the text.
	/// </summary>
	int countCashe_ = -1;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		UserStatus user = Singleton<UserStatus>.Instance;
		int nowCount = user.TotalBuildingCount;
		if (countCashe_ != nowCount)
		{
			PoliticMessageTableAccessor messageTableAccessor = Singleton<PoliticMessageTableAccessor>.Instance;
			SpriteText spriteText = gameObject.GetComponentInChildren<SpriteText>();
			if (null != spriteText)
			{
				string title = messageTableAccessor.getMessage("POLITIC_MSG_BUILDING_COUNT");
				spriteText.Text = title + " " + nowCount + "/" + user.getLimitCount("building");
				countCashe_ = nowCount;
			}
		}
	}
}
