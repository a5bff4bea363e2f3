/*
 * Drives a ranking panel that alternates between the top ranks and the rows around the player's
 * own rank. Awake instantiates the "rankingPicker" template under this object, binds the title,
 * the button and its label, and one Entry per row found, then calls the overridable setup and
 * reload. onReceive draws a response at once, while onReceiveToCache stores it in Cache under the
 * current Mode; both then advance Mode. The Mode setter refreshes the button label and
 * RangeBegin/RangeEnd. onClick redraws the cached rankers for the current mode and advances again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class RankingPicker : MonoBehaviour
{
	/// <summary>
	/// Name colour for the row whose rank equals MyRank; every other drawn name is set to white.
	/// </summary>
	public Color selfColor = Color.yellow;
	private MODE mode_ = MODE.TOP_RANK;
	/// <summary>
	/// Row children looked up under the template; a missing child is skipped, so Ranking.Count can
	/// be less than three.
	/// </summary>
	private readonly string[] rows_ = new string[]
	{
		"rank1",
		"rank2",
		"rank3"
	};

	public class Entry
	{
		public Entry(SpriteText rank, TextMesh name, SpriteText value)
		{
			Rank = rank;
			Name = name;
			Value = value;
			if (null != Name)
			{
				MeshRenderer meshRenderer = Name.GetComponent< MeshRenderer >();
				if (null != meshRenderer)
				{
					meshRenderer.material.color = Color.white;
				}
			}
		}
		public SpriteText Rank{ get; set; }
		public TextMesh Name { get; set; }
		public SpriteText Value { get; set; }
	}

	public SpriteText Title{ get; protected set; }
	public UIButton Button { get; protected set; }
	public SpriteText ButtonLabel { get; protected set; }
	public List<Entry> Ranking { get; protected set; }
	public long RangeBegin { get; protected set; }
	public long RangeEnd { get; protected set; }
	public long MyRank { get; protected set; }
	/// <summary>
	/// The setter recomputes the label and range from MyRank and Ranking, so Ranking must already
	/// exist when Mode is assigned.
	/// </summary>
	public MODE Mode
	{
		get
		{
			return mode_;
		}
		protected set
		{
			mode_ = value;
			updateButtonLabel();
			updateRange();
		}
	}
	public List<Hashtable> Cache { get; protected set; }

	private void Awake()
	{
		GameObject template = SceneResources.load<GameObject>(
			"rankingPicker");
		if (null != template)
		{
			GameObject go = Instantiate(
				template) as GameObject;
			if (null != go)
			{
				go.transform.parent = gameObject.transform;
				go.transform.localPosition = Vector3.zero;

				// Title
				Title = go.transform.FindChild(
					"title").GetComponent< SpriteText >();
				if (null != Title)
				{
					Title.Text = string.Empty;
				}

				// Button
				Button = go.transform.FindChild(
					"button").GetComponent< UIButton >();
				if (null != Button)
				{
					ButtonLabel = Button.transform.FindChild(
						"font12").GetComponent< SpriteText >();
				}

				// Ranking
				Ranking = new List< Entry >();
				foreach (string name in rows_)
				{
					Transform tr = go.transform.FindChild(name);
					if (null != tr)
					{
						Ranking.Add(
							new Entry(
								tr.transform.FindChild(
									"ranking").GetComponent< SpriteText >(),
								tr.transform.FindChild(
									"name").GetComponent< TextMesh >(),
								tr.transform.FindChild(
									"value").GetComponent< SpriteText >()
								)
							);
					}
				}

				setup();
				reload();
			}
		}
	}

	protected void updateButtonLabel()
	{
		if (null != ButtonLabel)
		{
			if (Mode == MODE.MY_RANK)
			{
				ButtonLabel.Text = Singleton< MessageTableAccessor >.Instance.getMessage(
					"RANKING_MSG_PICKER_MY_RANK");
			}
			else
			{
				ButtonLabel.Text = Singleton< MessageTableAccessor >.Instance.getMessage(
					"RANKING_MSG_PICKER_TOP_RANK");
			}
		}
	}
	
	protected void updateRange()
	{
		if (Mode == MODE.MY_RANK)
		{
			// With three rows, half is 1. MyRank 10 gives the range 8 to 10 (zero-based). MyRank 1
			// gives -1 to 1, which is then shifted to 0 to 2.
			long MyRankZeroBase = MyRank - 1;
			int halfRankingCount = (Ranking.Count - 1) / 2;
			RangeBegin = MyRankZeroBase - halfRankingCount;
			RangeEnd = MyRankZeroBase + halfRankingCount;
			
			// Slides the window down when it would start before the first rank, keeping the same
			// span of rows.
			if (RangeBegin < 0)
			{
				RangeEnd += (long)Mathf.Abs(RangeBegin);
				RangeBegin = 0;
			}
		}
		else
		{
			RangeBegin = 0;
			RangeEnd = Ranking.Count - 1;
		}
	}

	protected void toUI(Hashtable rhs)
	{
		if (rhs != null)
		{
			int order = 0;
			foreach (DictionaryEntry entry in sortByRank(rhs))
			{
				// Fills rows in ascending rank order and stops once every row is used.
				if (order > Ranking.Count - 1)
				{
					break;
				}
				Hashtable ranker = entry.Value as Hashtable;
				if (ranker != null)
				{
					Entry ent = Ranking[ order++ ];
					if (ent != null)
					{
						bool isSelfUser = false;
						if (null != ent.Rank)
						{
							// Rank and score arrive as doubles in the parsed response, hence the
							// cast through double. isSelfUser can only be set when the row has a
							// Rank label.
							long rank = (long)(double)ranker[ "rank" ];
							if (MyRank == rank)
							{
								isSelfUser = true;
							}
							ent.Rank.Text = rank.ToString() +
								Singleton< MessageTableAccessor >.Instance.getMessage(
								"RANKING_MSG_DESC_RANK");
						}
						if (null != ent.Name)
						{
							string name = ranker[ "username" ] as string;
							if (name != null)
							{
								MeshRenderer rend =
									ent.Name.GetComponent< MeshRenderer >();
								if (null != rend)
								{
									// The Entry constructor read material, which in Unity gives
									// this renderer its own copy, so this colour change applies to
									// that copy.
									rend.sharedMaterial.color =
										isSelfUser ? selfColor : Color.white;
								}
								ent.Name.text = name;
							}
						}
						if (null != ent.Value)
						{
							long score = (long)(double)ranker[ "score" ];
							ent.Value.Text = score.ToString();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Keeps only entries whose value is a Hashtable and orders them by ascending numeric rank,
	/// because Hashtable enumeration order is unspecified.
	/// </summary>
	private static List<DictionaryEntry> sortByRank(Hashtable rhs)
	{
		List<DictionaryEntry> sorted = new List<DictionaryEntry>();
		foreach (DictionaryEntry entry in rhs)
		{
			if (entry.Value is Hashtable)
			{
				sorted.Add(entry);
			}
		}
		sorted.Sort((a, b) => ((double)((Hashtable)a.Value)[ "rank" ]).CompareTo(
			(double)((Hashtable)b.Value)[ "rank" ]));
		return sorted;
	}

	protected void onReceive(object res)
	{
		Hashtable responseTable = res as Hashtable;
		if (null != responseTable)
		{
			Hashtable myRecord = responseTable["myRecord"] as Hashtable;
			if (null != myRecord)
			{
				MyRank = (long)(double)myRecord["rank"];
			}
			toUI(responseTable["rankers"] as Hashtable);
		}
		// Mode advances even when res is not a table, so the next step targets the other mode.
		toNextMode();
		// The coroutine is started by name, so renaming enableButtonWait breaks this call.
		StartCoroutine("enableButtonWait");
	}
	
	protected void onReceiveToCache(object res)
	{
		Hashtable responseTable = res as Hashtable;
		if (null != responseTable)
		{
			Hashtable myRecord = responseTable["myRecord"] as Hashtable;
			if (null != myRecord)
			{
				MyRank = (long)(double)myRecord["rank"];
			}
			// Stores the table under the mode this reply was for, before toNextMode moves on:
			// TOP_RANK at index 0 and MY_RANK at index 1. A missing rankers entry is stored as
			// null, which toUI ignores.
			Cache[(int)Mode] = responseTable["rankers"] as Hashtable;
		}
		toNextMode();
	}

	protected void toNextMode()
	{
		// Cycles 0 → 1 → 0, because MODE_COUNT equals 2 and only counts the modes.
		Mode = (MODE)(((int)Mode + 1) % (int)MODE.MODE_COUNT);
	}

	protected virtual void setup()
	{
		// One empty table per mode, so Cache[(int)Mode] is valid before any reply arrives.
		Cache = new List< Hashtable >();
		for (int i = 0; i < (int)MODE.MODE_COUNT; i++)
		{
			Cache.Add(new Hashtable());
		}
	}

	protected void clearUI()
	{
		foreach (Entry entry in Ranking)
		{
			if (null != entry.Rank)
			{
				entry.Rank.Text = string.Empty;
			}
			if (null != entry.Name)
			{
				entry.Name.text = string.Empty;
			}
			if (null != entry.Value)
			{
				entry.Value.Text = string.Empty;
			}
		}
	}

	protected IEnumerator enableButtonWait() {
		// アクティブ状態での回数制限を完全に効かせるために
		// ちょっとタイミングを遅らせる
		const float tapLimit = 0.5f;
		yield return new WaitForSeconds(tapLimit);
		enableButton();
	}

	protected void enableButton()
	{
		if (null != Button)
		{
			Button.SetControlState(UIButton.CONTROL_STATE.NORMAL);
		}
	}
	
	protected void disableButton()
	{
		if (null != Button)
		{
			Button.SetControlState(UIButton.CONTROL_STATE.DISABLED);
		}
	}

	public virtual void reload()
	{
		// Starts again from TOP_RANK, keeps the button disabled until onReceive re-enables it, and
		// blanks every row.
		Mode = MODE.TOP_RANK;
		disableButton();
		clearUI();
	}
	
	protected virtual void reloadFromCache()
	{
		clearUI();
		// Shows the table cached for the current mode, then advances so the next click shows the
		// other mode.
		toUI(Cache[(int)Mode]);
		toNextMode();
	}

	public void onClick()
	{
		reloadFromCache();
	}

	/// <summary>
	/// MODE_COUNT is a count, not a mode; setup uses it as the cache size and toNextMode as the
	/// modulus.
	/// </summary>
	public enum MODE
	{
		TOP_RANK,
		MY_RANK,
		MODE_COUNT
	}
}
