/*
 * Window that starts, calls back or collects an errantry trip for one map and building. setup
 * reads its parameters and hands them with an index to every destination panel below it; a panel
 * then calls decideErrantry. Server requests go through the reliable RPC queue, and isWaiting_
 * lets only one request be pending at a time. Every path that finishes sets result_.id before
 * closing.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 行脚の行き先選択ウインドウ. Each destination panel (PoliticErrantryInfo under the window) starts,
/// calls back or collects a trip through decideErrantry.
/// </summary>
public class PoliticErrantryEntryWindow : WindowBase
{
	private int mapId_ = 0;
	private string buildingId_ = string.Empty;
	private bool isWaiting_ = false;

	/// <summary>
	/// parameter: "mapId", "buildingId", "sheet" (the destination sheet of the errantry table).
	/// </summary>
	public override bool setup(WindowController.WindowParameter parameter)
	{
		Hashtable hash = parameter.hash;
		if (hash.ContainsKey("sheet")) {
			// The sheet is set before the panels start up, so they read the chosen destination
			// sheet.
			Singleton<ErrantryTableAccessor>.Instance.setup((string)hash["sheet"]);
		}
		if (hash.ContainsKey("mapId")) {
			// The value must be a boxed int; any other type throws on the cast.
			mapId_ = (int)hash["mapId"];
		}
		if (hash.ContainsKey("buildingId")) {
			buildingId_ = (string)hash["buildingId"];
		}

		Hashtable param = new Hashtable();
		param.Add("mapId", mapId_);
		param.Add("buildingId", buildingId_);
		PoliticErrantryInfo[] infos = GetComponentsInChildren<PoliticErrantryInfo>();
		// Every panel gets its own index and the same map and building parameters.
		for (int i = 0; i < infos.Length; ++i) {
			infos[i].startup(i, param);
		}

		// The back button calls onClose by name.
		GlobalButton.CreateBackButton(transform, this, "onClose");
		return false;
	}

	void closeWindow()
	{
		StartCoroutine("close", 0.0f);
	}

	void onClose()
	{
		result_.id = WindowController.WindowResultId.close;
		closeWindow();
	}

	/// <summary>
	/// Mode 0 starts a trip to errantryId, 1 calls the running trip back, 2 collects its reward.
	/// </summary>
	public void decideErrantry(int mode, string errantryId)
	{
		switch (mode) {
		case 0:
			startErrantry(errantryId);
			break;
		case 1:
			callErrantry();
			break;
		case 2:
			// The reward mode reads the map from this static, so it is set before the mode change.
			PoliticFSMErrantryReward.MapId = mapId_;
			PoliticMap.Instance.FSMUpdater.changeMode(PoliticFSMUpdater.Mode.ErrantryReward);
			result_.id = WindowController.WindowResultId.ok;
			closeWindow();
			break;
		default:
			Debug.LogError("mode error!! mode: " + mode);
			break;
		}
	}

	/// <summary>
	/// The reply holds the new trip; the destination's costs are paid once it arrives.
	/// </summary>
	private void startErrantry(string errantryId)
	{
		// isWaiting_ is cleared only in the reply callback, so repeated taps send one request.
		if (isWaiting_) {
			return;
		}
		isWaiting_ = true;
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			WebApiClient webApi = (WebApiClient)sender;
			webApi.sendErrantry(mapId_, buildingId_, errantryId, delegate(object result) {
				isWaiting_ = false;
				// Costs are paid only after the server accepts the trip, and the local travel
				// state is then filled from the reply.
				payOutCosts(errantryId);
				Singleton<UserStatus>.Instance.getTravel(mapId_).setup(result as Hashtable);
				result_.id = WindowController.WindowResultId.ok;
				closeWindow();
			});
		});
	}

	private void callErrantry()
	{
		if (isWaiting_) {
			return;
		}
		isWaiting_ = true;
		ServiceLocator<RpcQueue>.Instance.reliable(delegate(object sender) {
			WebApiClient webApi = (WebApiClient)sender;
			webApi.callErrantry(mapId_, delegate(object result) {
				isWaiting_ = false;
				// A called-back trip resets the map's travel state.
				Singleton<UserStatus>.Instance.getTravel(mapId_).init();
				result_.id = WindowController.WindowResultId.ok;
				closeWindow();
			});
		});
	}

	private void payOutCosts(string errantryId)
	{
		ErrantryTableAccessor table = Singleton<ErrantryTableAccessor>.Instance;
		UserStatus userStatus = Singleton<UserStatus>.Instance;
		ArrayList types = table.getCostTypes(errantryId);
		ArrayList amounts = table.getCostAmounts(errantryId);
		for (int i = 0; i < types.Count; ++i) {
			string type = (string)types[i];
			int amount = (int)(double)amounts[i];
			string actKey = userStatus.convItemIdToActionKey(type);
			string resKey = userStatus.convItemIdToResourceKey(type);
			// An item that maps to an action point is paid from action points; otherwise it is
			// paid from resources, and one that maps to neither is skipped.
			if (actKey != "none") {
				userStatus.addActionPoint(actKey, -amount);
			} else if (resKey != "none") {
				userStatus.addResourceValue(resKey, -amount);
			}
		}
	}
}
