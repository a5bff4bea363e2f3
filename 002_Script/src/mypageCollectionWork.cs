/*
 * Supplies collection screens with text, item lists and reward keys for jewel and artifact series,
 * and runs the series reward exchange. The getters pick the jewel or artifact table by type and
 * turn table keys into messages; artifact and list texts get a country name filled in through
 * addCountryName. execReward queues a server request. On a reply with a series entry, it processes
 * the rewards and opens the reward window from execRewardCallback. When that window closes, its
 * result hash goes to the callback kept in rewardCallback_. Awake must run before any getter,
 * because it caches the table accessors.
 */
using UnityEngine;
using System.Collections;
using System;

public class mypageCollectionWork : MonoBehaviour {

	public delegate void mypageCollectionCallback(Hashtable hash);

	/// <summary>
	/// Only the latest execReward callback is kept; a second call made before the first window
	/// closes replaces it.
	/// </summary>
	private mypageCollectionCallback	rewardCallback_;
	private JewelSeriesTableAccessor	jewelAccessor_;
	private ArtifactSeriesTableAccessor	artifactAccessor_;
	private	MessageTableAccessor		messageAccessor_;
	private	GameObject					effItemGet_;

	void Awake() {
		jewelAccessor_		= Singleton<JewelSeriesTableAccessor>.Instance;
		artifactAccessor_	= Singleton<ArtifactSeriesTableAccessor>.Instance;
		messageAccessor_	= Singleton<MessageTableAccessor>.Instance;
	}

	private	string	addCountryName(string name, CollectionType type, string seriesId)
	{
		// The name is a format string whose {0} receives the country message; for jewel and any
		// other type, {0} is filled with an empty string.
		string country = string.Empty;
		if( CollectionType.artifact == type || CollectionType.list == type ) {
			country = messageAccessor_.getMessage(artifactAccessor_.getValue(seriesId));
		}
		return string.Format(name,country);
	}

	public string	getSeriesName(CollectionType type, string seriesId)
	{
		string ret = "error";
		string seriesName;

		if( CollectionType.jewel == type ) {
			seriesName = jewelAccessor_.getName(seriesId);
			ret		= messageAccessor_.getMessage(seriesName);
		}
		else {
			// Every type except jewel reads the artifact table, list included.
			seriesName = artifactAccessor_.getName(seriesId);
			ret		= messageAccessor_.getMessage(seriesName);
			ret		= addCountryName(ret, type, seriesId);
		}
		return	ret;
	}

	public string	getSeriesDesc(CollectionType type, string seriesId)
	{
		string ret = "error";
		string seriesDesc;

		if( CollectionType.jewel == type ) {
			seriesDesc = jewelAccessor_.getDesc(seriesId);
			ret		= messageAccessor_.getMessage(seriesDesc);
		}
		else {
			seriesDesc = artifactAccessor_.getDesc(seriesId);
			ret		= messageAccessor_.getMessage(seriesDesc);
			ret		= addCountryName(ret, type, seriesId);
		}
		return	ret;
	}

	public string	getSeriesItemName(CollectionType type, string seriesId, string itemId)
	{
		string ret = "error";

		// The item table's result is used directly as the format string, without a message lookup.
		ret = Singleton<ItemsTableAccessor>.Instance.getName(itemId);
		ret = addCountryName(ret, type, seriesId);
		return	ret;
	}

	public string	getSeriesItemDesc(CollectionType type, string seriesId, string itemId)
	{
		string ret = "error";

		ret = Singleton<ItemsTableAccessor>.Instance.getDesc(itemId);
		ret = addCountryName(ret, type, seriesId);
		return	ret;
	}

	public int	getSeriesItemClassMax(CollectionType type, string seriesId)
	{
		// Stays -1 for types other than jewel and artifact, including list.
		int	ret = -1;

		if( CollectionType.jewel == type ) {
			ArrayList items = jewelAccessor_.getItems(seriesId);
			ret = items.Count;
		}
		else if( CollectionType.artifact == type ) {
			ArrayList items = artifactAccessor_.getItems(seriesId);
			ret = items.Count;
		}
		return	ret;
	}

	public ArrayList	getSeriesItems(CollectionType type, string seriesId) {
		ArrayList ret = null;

		if( CollectionType.jewel == type ) {
			ret = jewelAccessor_.getItems(seriesId);
		}
		else {
			ret = artifactAccessor_.getItems(seriesId);
		}
		return	ret;
	}

	public string	getSeriesRewardFirst(CollectionType type, string seriesId)
	{
		string ret = "error";

		if( CollectionType.jewel == type ) {
			ret = jewelAccessor_.getRewardFirst(seriesId);
		}
		else {
			ret = artifactAccessor_.getRewardFirst(seriesId);
		}

		return	ret;
	}

	public string	getSeriesReward(CollectionType type, string seriesId)
	{
		string ret = "error";
		if( CollectionType.jewel == type ) {
			ret = jewelAccessor_.getReward(seriesId);
		}
		else {
			ret = artifactAccessor_.getReward(seriesId);
		}

		return	ret;
	}

	public void	loadIcon(AsyncLoadSprite icon, string iconName)
	{
		// A missing icon is ignored.
		if( null == icon ) {
			return;
		}
		icon.load(AssetPathConverter.convertUnity3dUrl(iconName));
	}

	public void	execReward(CollectionType type, string seriesId, mypageCollectionCallback callback)
	{
		rewardCallback_ = callback;

		// Types other than jewel, artifact and list send no request, so the stored callback is
		// never called.
		if( CollectionType.jewel == type ) {
			ServiceLocator<RpcQueue>.Instance.reliable(
				delegate( System.Object sender )
				{
					WebApiClient webApiC = (WebApiClient)sender;
					webApiC.getJewelSeriesReward(seriesId,
						delegate( object result )
						{
							Hashtable hash = (Hashtable)result;
							// A reply without a series entry is dropped: no reward processing, no
							// window and no callback.
							if( hash.ContainsKey("series") ) {
								Hashtable series = (Hashtable)hash["series"];
								Hashtable reward = (Hashtable)hash["reward"];

								// Rewards and inbox items are processed before the reward window
								// is created.
								RewardProcessor.processAll(reward, (Hashtable)hash["toInbox"]);
								execRewardCallback(series, reward);
							}
						}
					);
				}
			);
		}
		else if( CollectionType.artifact == type || CollectionType.list == type ) {
			ServiceLocator<RpcQueue>.Instance.reliable(
				delegate( System.Object sender )
				{
					WebApiClient webApiC = (WebApiClient)sender;
					webApiC.getArtifactSeriesReward(seriesId,
						delegate( object result )
						{
							Hashtable hash = (Hashtable)result;
							if( hash.ContainsKey("series") ) {
								Hashtable series = (Hashtable)hash["series"];
								Hashtable reward = (Hashtable)hash["reward"];

								RewardProcessor.processAll(reward, (Hashtable)hash["toInbox"]);
								execRewardCallback(series, reward);
							}
						}
					);
				}
			);
		}
	}

	private void	execRewardCallback(Hashtable seriesHash, Hashtable rewardHash)
	{
		string itemId		= string.Empty;
		string	seriesId	= string.Empty;

		// Takes the first key the reward hash enumerates. Hashtable order is not defined, so when
		// there are several rewards, which one is shown is arbitrary.
		foreach( string id in rewardHash.Keys ) {
			itemId	= id;
			break;
		}

		int	payable	= 0;
		int	receive	= 0;

		// With several series entries, the last one enumerated supplies seriesId. A null entry
		// keeps its id but leaves payable and receive as they were before it.
		foreach( string id in seriesHash.Keys ) {
			seriesId = id;
			Hashtable series = (Hashtable)seriesHash[id];
			if( null != series ) {
				HashAccessor hash = new HashAccessor(series);
				payable = hash.getInt("payable");
				receive	= hash.getInt("receive");
			}
		}

		// These keys are read back by string, so they must stay spelled exactly as here, including
		// SereisId.
		Hashtable rewardWindowArgs = new Hashtable() {
			{ "ItemId", itemId},
			{ "SereisId", seriesId},
			{ "Payable", payable},
			{ "Receive", receive},
		};

		ServiceLocator<WindowController>.Instance.create("mypageCollectionReward", "collectionReward", rewardWindowArgs, true, false, false, rewardWindowCloseCallback);
	}

	private	void	rewardWindowCloseCallback(WindowController.WindowResult result) {
		// The window's result hash is forwarded unchanged; without a stored callback the close is
		// ignored.
		if( rewardCallback_ != null ) {
			rewardCallback_(result.hash);
		}
	}
}
