/*
 * Hosts an inbox page in an embedded browser. The page calls the bound "reload" and "resolve"
 * functions: reload fetches a range of parcels through the RPC queue and reshapes them for
 * display, and resolve hands the chosen parcels to the shared InboxResolveWorker. The end callback
 * passed to open is stored in endCallback_ and is consumed at most once, either when the browser
 * frame ends or when resolve passes it on to the worker to fire after resolution. While a worker
 * is registered, a new reader invokes its callback at once and destroys itself, so two inbox
 * resolutions never run side by side.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class InboxReader : BrowserProxy
{
	/// <summary>
	/// Pending end callback. It is set to null once it is invoked or handed to the worker, so the
	/// caller is notified only once.
	/// </summary>
	private BrowserProxy.EndCallback endCallback_;

	public InboxReader() {
	}

	protected override void setup()
	{
		// Exposes reload and resolve to the page script by name. Each receives a Hashtable of
		// arguments and a callback for the reply.
		bind("reload", new BrowserProxy.Function(this.reload));
		bind("resolve", new BrowserProxy.Function(this.resolve));
	}

	/// <summary>
	/// Fills table with entries present_start through present_(end-1). Each entry has a name, a
	/// text, the current clock seconds and a fixed two-item rewards table, so start 0 and end 2 add
	/// present_0 and present_1.
	/// </summary>
	private void makeDummy(int start, int end, Hashtable table)
	{
		for (int i = start; i < end; i++) {
			string key = "present_" + i;
			Hashtable value = new Hashtable() {
				{ "name", "system" + i },
				{ "text", "message test" + i },
				{ "createdTime", ServiceLocator<ClockTimer>.Instance.Sec },
				{ "rewards", new Hashtable() {
					{ "item11_0001101", 50 },
					{ "item11_0001201", 100 }
				} },
			};
			table.Add(key, value);
		}
	}

	/// <summary>
	/// Orders entries by descending seconds so newer parcels come first. For example, lhs 100 and
	/// rhs 200 returns 100, which places rhs ahead.
	/// </summary>
	private static int timelineCompare(KeyValuePair<string, long> lhs, KeyValuePair<string, long> rhs)
	{
		return (int)(rhs.Value - lhs.Value);
	}

	public override void open(string srcName, string frameId, Vector2 frameSize, BrowserProxy.EndCallback endCallback)
	{
		// While a resolution worker is still registered, report completion immediately and discard
		// this reader instead of opening a second inbox.
		if (IsOpenInboxReader) {
			endCallback.Invoke();
			GameObject.DestroyObject(this.gameObject);
			return;
		}

		this.endCallback_ = endCallback;
		// The wrapper forwards the frame's end to the stored callback only if resolve has not
		// already taken it.
		base.open(srcName, frameId, frameSize, () => {
			if (this.endCallback_ != null) {
				this.endCallback_.Invoke();
				this.endCallback_ = null;
			}
			return;
		});

		Configs.LayoutType layout = ServiceLocator<Configs>.Instance.Layout;
		ServiceLocator<WebPageControl>.Instance.setupDefaultMargines(layout, WebPageControl.calcVector2MaximumFrameSize(frameSize));
	}

	/// <summary>
	/// Accepts every parcel without showing the page. It reloads the full range (start 0, end -1),
	/// marks each returned parcel key "accept", resolves them all, and then ends through onEnd.
	/// </summary>
	private void openEditor(BrowserProxy.EndCallback endCallback)
	{
		this.isStatusViewMask_ = StatusView.Instance.IsMask;
		this.isBlockInput_ = UIManager.instance.blockInput;

		Hashtable args = new Hashtable() {
			{ "start", (double)(0) },
			{ "end", (double)(-1) }
		};

		this.reload(args, (Hashtable reloadResult) => {
			Hashtable resolveArgs =  new Hashtable();
			Hashtable parcels = (Hashtable)reloadResult["parcels"];
			foreach (DictionaryEntry it in parcels) {
				resolveArgs.Add(it.Key, "accept");
			}

			this.resolve(resolveArgs, (Hashtable resolveResult) => {
				this.onEnd(null, null);
				return;
			});
			return;
		});
	}

	/// <summary>
	/// Rewrites a getParcels result in place for the page. It turns createdTime into a date string
	/// and rewards into display-text-to-icon-path pairs, drops parcels that have a null reward,
	/// adds an "index" list of the remaining keys with the newest first, and lowers totalCount by
	/// the number dropped.
	/// </summary>
	private void convertHtmlParameter(ref Hashtable res)
	{
		DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
		// The epoch plus nine hours, so a createdTime of 0 displays as 1970/01/01 09:00:00.
		baseTime = baseTime.AddHours(9);

		List<KeyValuePair<string, long> > timelineList = new List<KeyValuePair<string, long> >();

		HashSet<string> removeDisplayList = new HashSet<string>();
		Hashtable parcels = (Hashtable)res["parcels"];
		foreach (DictionaryEntry it in parcels) {
			Hashtable value = (Hashtable)it.Value;
			if (value.ContainsKey("createdTime")) {
				// Numbers arrive as doubles. The raw seconds are kept for sorting before the field
				// is overwritten with text.
				long sec = (long)(double)value["createdTime"];
				timelineList.Add(new KeyValuePair<string, long>((string)it.Key, sec));

				DateTime displayTime = baseTime.AddSeconds(sec);
				value["createdTime"] = displayTime.ToString("yyyy/MM/dd HH:mm:ss");
			}

			bool isErase  = false;
			ItemsTableAccessor itemsTable = Singleton<ItemsTableAccessor>.Instance;

			Hashtable rewards = new Hashtable();
			if (value.ContainsKey("rewards")) {
				Hashtable valueRewards = (Hashtable)value["rewards"];
				foreach (DictionaryEntry itemReward in valueRewards) {
					string key = (string)itemReward.Key;

					// A null reward value flags the whole parcel for removal, and its rewards
					// field is left as it was.
					if (null == itemReward.Value) {
						isErase = true;
						break;
					}

					// The key is the item name followed by the count, so a count of 50 gives the
					// name plus " x50". The value is the web icon path with the suffix _01.
					string rewardCountText = itemsTable.getName(key) + " x" + itemReward.Value.ToString();

					string rewardIconPath = itemsTable.getWebIconPath(key, "_01");

					rewards.Add(rewardCountText, rewardIconPath);
				}


				if (!isErase) {
					value.Remove("rewards");
					value.Add("rewards", rewards);
				}
			}

			if (isErase) {
				removeDisplayList.Add((string)it.Key);
			}
		}

		// Removal happens after the loop because parcels cannot be changed while they are being
		// enumerated.
		foreach (string key in removeDisplayList) {
			parcels.Remove(key);
		}

		ArrayList index = new ArrayList();

		timelineList.Sort(timelineCompare);
		foreach (KeyValuePair<string, long> it in timelineList) {
			// Removed parcels were already added to timelineList, so they are filtered out here.
			if (!removeDisplayList.Contains(it.Key)) {
				index.Add(it.Key);
			}
		}
		res.Add("index", index);

		// For example, a totalCount of 10 with 2 dropped parcels is stored back as 8.0.
		int totalCount = (int)(double)res["totalCount"];
		totalCount -= removeDisplayList.Count;
		res["totalCount"] = (double)totalCount;
	}

	/// <summary>
	/// Reads start and end as doubles from the page and queues getParcels on the reliable RPC path.
	/// It converts the result before passing it to callback.
	/// </summary>
	private void reload(Hashtable argv, BrowserProxy.Callback callback)
	{
		int start = (int)(double)argv["start"];
		int end = (int)(double)argv["end"];
		ServiceLocator<RpcQueue>.Instance.reliable((object sender) => {
			WebApiClient client = (WebApiClient)sender;
			client.getParcels(start, end, (object result) => {
				Hashtable res = (Hashtable)result;
				convertHtmlParameter(ref res);

				callback.Invoke(res);
				return;
			});
			return;
		});
	}

	/// <summary>
	/// True while an InboxResolveWorker is registered with the service locator, which lasts until
	/// that worker's coroutine unregisters it.
	/// </summary>
	public static bool IsOpenInboxReader {
		get { return ServiceLocator<InboxResolveWorker>.Valid; }
	}

	/// <summary>
	/// Hands the page's parcel choices to the worker along with the pending end callback. It then
	/// clears endCallback_ so the frame-end wrapper cannot fire it again, and answers the page with
	/// null at once, before resolution finishes.
	/// </summary>
	private void resolve(Hashtable args, BrowserProxy.Callback callback)
	{
		InboxResolveWorker worker = ServiceLocator<InboxResolveWorker>.Instance;
		BrowserProxy.EndCallback endCallback = this.endCallback_;
		worker.resolve(args, () => {
			if (endCallback != null) {
				endCallback.Invoke();
			}
			return;
		});
		this.endCallback_ = null;

		callback.Invoke(null);
	}

	/// <summary>
	/// Uses inbox.html for the Low layout and inbox_mid.html otherwise. The frame size starts as
	/// (-1,-1) for setupDefaultFrameSize to fill in, and the page is opened under inbox/.
	/// </summary>
	public void open(string frameId, BrowserProxy.EndCallback endCallback)
	{
		Configs.LayoutType layoutType = ServiceLocator<Configs>.Instance.Layout;
		string htmlFileName;
		Vector2 frameSize = new Vector2(-1f, -1f);
		switch (layoutType) {
		case Configs.LayoutType.Low : htmlFileName = "inbox.html"; break;
		default :                     htmlFileName = "inbox_mid.html"; break;
		}
		WebPageControl.setupDefaultFrameSize(layoutType, ref frameSize);

		open("inbox/" + htmlFileName, frameId, frameSize, endCallback);
	}
}
