// Stand-in for the Noah SDK (ad banners, offer wall, reward points): it answers as a host with no
// account does. Every request is answered "Unconnected" on the next frame, by a message
// ({"result":code}) sent to the objects that implement NoahHandlerInterface, as the native SDK
// would; flags say nothing is there to show; no point or purchase is ever granted.
using System.Collections.Generic;
using UnityEngine;

namespace NoahUnity
{
	/// <summary>Marks the game's object that receives the SDK's answers (OnConnect, OnCommit…).</summary>
	public interface NoahHandlerInterface { }

	public class Noah
	{
		public enum ResultState
		{
			Unconnected, Failure, Success, CommitOver, Ok, Close, Change,
			SUCCESS, FAILURE, ENABLE, DISABLE, COMPLETE, CANCEL, ERROR, AGE_LOW, GUID_AUTH_SUCCESS, GUID_AUTH_FAIL,
			BANNER_ADVIEW_OPEN, BANNER_ADVIEW_OPENED, BANNER_DISPLAYED, BANNER_RETRY, BANNER_STOP_,
		}
		public enum BannerSize { W640XH100 }
		public enum BannerEffect { SLIDE_UP }
		public enum RewardEffect { TWINKLE }
		public enum BadgeType { }
		public enum Orientation { Landscape, Portrait, ReverseLandscape, ReversePortrait, SensorPortrait }

		static Noah instance;
		public static Noah Instance { get { return instance ?? (instance = new Noah ()); } }

		public static ResultState ConvertResultState (int code) { return (ResultState)code; }

		public bool DebugMode { get; private set; }
		public bool Suspended { get; private set; }
		public BannerEffect Effect { get; private set; }
		public RewardEffect Reward { get; private set; }
		public string Guid { get; private set; }

		class Answers : MonoBehaviour
		{
			public readonly Queue<string> pending = new Queue<string> ();

			void Update ()
			{
				for (int n = pending.Count; n > 0; n--) {
					string method = pending.Dequeue ();
					foreach (Object o in Object.FindObjectsOfType (typeof (MonoBehaviour)))
						if (o is NoahHandlerInterface)
							((MonoBehaviour)o).SendMessage (method, "{\"result\":" + (int)ResultState.Unconnected + "}", SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		Answers answers;

		void Answer (string method)
		{
			if (answers == null) {
				GameObject go = new GameObject ("NoahUnity");
				Object.DontDestroyOnLoad (go);
				answers = go.AddComponent<Answers> ();
			}
			answers.pending.Enqueue (method);
		}

		public void SetDebugMode (bool debug) { DebugMode = debug; }
		public void Connect (string consumerKey, string secretKey) { Answer ("OnConnect"); }
		public void Connect (string consumerKey, string secretKey, string actionId) { Answer ("OnConnect"); }
		public void Commit (string actionId) { Answer ("OnCommit"); }
		public void SetGUID (string guid) { Guid = guid; Answer ("OnGUID"); }
		public void GetPurchased () { Answer ("OnPurchased"); }
		public void GetPoint () { Answer ("OnGetPoint"); }
		public void UsePoint (int point) { Answer ("OnUsedPoint"); }
		public void Delete () { Answer ("OnDelete"); }
		public void ShowBannerView (BannerSize size, float x, float y, string tag) { Answer ("OnBannerView"); }
		public void BannerWall (Orientation orientation, bool isRotate, string tag) { Answer ("NoahBannerWallViewControllerDidFnish"); }
		public void Offer (string guid, Orientation orientation, string tag) { Answer ("OnOffer"); }
		public void Shop (string guid, Orientation orientation, string tag) { Answer ("OnShop"); }
		public void Review (string tag) { Answer ("OnReview"); }
		public void ShowRewardView (float x, float y) { Answer ("OnRewardView"); }

		public void SetBannerEffect (BannerEffect effect) { Effect = effect; }
		public void SetRewardEffect (RewardEffect effect) { Reward = effect; }
		// No banner or view is ever shown, so there is nothing to close.
		public void CloseBanner () { }
		public void Suspend () { Suspended = true; }
		public void Resume () { Suspended = false; }
		public void Close () { }

		public bool GetBannerFlag () { return false; }
		public bool GetBannerWallFlag () { return false; }
		public bool GetOfferFlag () { return false; }
		public bool HasNewOffer () { return false; }
		public bool GetShopFlag () { return false; }
		public bool GetReviewFlag () { return false; }
		public bool GetRewardFlag () { return false; }
		public int GetRewardNum () { return 0; }
		public Texture2D GetNewBadge (BadgeType type) { return null; }

		/// <summary>Pixel size of a banner, read from its name (W640XH100: 640 by 100).</summary>
		public Vector2 GetBannerSize (BannerSize size)
		{
			string[] wh = size.ToString ().Substring (1).Split (new[] { "XH" }, System.StringSplitOptions.None);
			return new Vector2 (float.Parse (wh[0]), float.Parse (wh[1]));
		}

		/// <summary>No reward view is shown, so it has no size.</summary>
		public Vector2 GetRewardSize () { return Vector2.zero; }
	}
}
