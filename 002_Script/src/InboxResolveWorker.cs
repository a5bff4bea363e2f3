/*
 * Resolves inbox parcels in a coroutine, sending them to the server in batches of at most 30 and
 * applying each reply's rewards. It lowers the locally tracked parcel count up front and adds back
 * any parcels the server reports as failed. A terminator object created in resolve clears
 * callback_ if it is destroyed first. After every reply arrives, the coroutine invokes callback_,
 * destroys the terminator and unregisters this worker, which ends IsOpenInboxReader.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class InboxResolveWorker : MonoBehaviour
{
	private static readonly string inboxResolveTerminatorName_g = "InboxResolveTerminator";

	private const int PER_REQUEST_PARCEL_COUNT = 30;

	public BrowserProxy.EndCallback callback_;

	private bool isDirty_ = false;

	/// <summary>
	/// Failed entries are counted back into InboxParcelCount, and the rewards of each successful
	/// entry go to RewardProcessor.
	/// </summary>
	private void processReward(object result)
	{
		Hashtable res = (Hashtable)result;
		if (res.ContainsKey("failed")) {
			Hashtable failed = (Hashtable)res["failed"];
			var userStatus = Singleton<UserStatus>.Instance;
			UserStatus.SocialInformation socialInfo = userStatus.SocialInfo;
			socialInfo.InboxParcelCount += failed.Count;
		}

		if (!res.ContainsKey("successful")) {
			return;
		}

		Hashtable successful = (Hashtable)res["successful"];
		foreach (DictionaryEntry it in successful) {
			Hashtable successEntry = (Hashtable)it.Value;
			if (!successEntry.ContainsKey("rewards")) {
				continue;
			}
			Hashtable rewards = (Hashtable)successEntry["rewards"];
			RewardProcessor.processAll(rewards, null);
		}
	}

	public void resolve(Hashtable args, BrowserProxy.EndCallback callback)
	{
		InboxResolveTerminator terminator = new GameObject(inboxResolveTerminatorName_g).AddComponent<InboxResolveTerminator>();
		this.callback_ = callback;

		StartCoroutine("onResolve", args);
	}

	public bool Dirty {
		get { return this.isDirty_; }
	}

	private IEnumerator onResolve(Hashtable args)
	{
		// Dirty records whether this run changed the parcel count, meaning at least one parcel was
		// submitted.
		if (args != null && 0 < args.Count) {
			var userStatus = Singleton<UserStatus>.Instance;
			UserStatus.SocialInformation socialInfo = userStatus.SocialInfo;
			socialInfo.InboxParcelCount -= args.Count;
			this.isDirty_ = true;
		}
		else {
			this.isDirty_ = false;
		}

		int sendCount = 0;
		int receiveCount = 0;

		Hashtable table = new Hashtable();
		foreach (DictionaryEntry it in (args ?? new Hashtable())) {
			table.Add(it.Key, it.Value);

			// Full batches go out one at a time, and the coroutine waits for each reply before
			// continuing. param captures the current table, and the next batch gets a fresh table.
			if (PER_REQUEST_PARCEL_COUNT <= table.Count) {
				++sendCount;
				bool isSended = false;
				Hashtable param = table;
				ServiceLocator<RpcQueue>.Instance.predicable((object sender) => {
					WebApiClient client = (WebApiClient)sender;
					client.resolveParcels(param, (object result) => {
						this.processReward(result);
						++receiveCount;
						isSended = true;
						return;
					});
					return;
				});

				while (isSended == false) {
					yield return 0;
				}
				table.Clear();

				table = new Hashtable();
			}
		}

		// The last partial batch is not awaited on its own; the loop below waits for it. For
		// example, 65 parcels send two awaited batches of 30 and then one batch of 5.
		if (0 < table.Count) {
			++sendCount;

			ServiceLocator<RpcQueue>.Instance.predicable((object sender) => {
				WebApiClient client = (WebApiClient)sender;
				client.resolveParcels(table, (object result) => {
					this.processReward(result);
					++receiveCount;
					return;
				});
				return;
			});
		}

		while (sendCount != receiveCount) {
			yield return 0;
		}

		try {
			if (this.callback_ != null) {
				this.callback_.Invoke();
			}

			GameObject terminator = GameObject.Find(inboxResolveTerminatorName_g);
			if (null != terminator) {
				GameObject.Destroy(terminator);
				yield return new WaitForEndOfFrame();
			}
		}
		finally
		{
			// Unregistering here, after the callback, is what lets a later InboxReader open again.
			ServiceLocator<InboxResolveWorker>.clear();
		}
	}
}
