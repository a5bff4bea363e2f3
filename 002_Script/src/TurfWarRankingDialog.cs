/*
 * Opens a ranking view for one battlefield: setup reads battlefield id, team, order and span from
 * the window parameter's hashtable and passes them to HTMLRanking.callHTML_Tenka, with onClose as
 * the completion callback. When onClose fires the dialog closes itself, and both onClose and
 * OnDestroy clear the status-view mask and the UI input block.
 */
using System;
using UnityEngine;
using System.Collections;

public class TurfWarRankingDialog : WindowBase
{
	public override bool setup(WindowController.WindowParameter parameter)
	{
        Hashtable hash = parameter.hash;

		string battlefieldId_ = hash["battlefieldId"].ToString();
		// The team, order and span values must be stored as boxed ints, since the unboxing cast to
		// int throws for any other boxed type.
		HTMLRanking.Team team = (HTMLRanking.Team)((int)hash["team"]);
		HTMLRanking.Order order = (HTMLRanking.Order)((int)hash["order"]);
		HTMLRanking.Span span = (HTMLRanking.Span)((int)hash["span"]);
		HTMLRanking.callHTML_Tenka(battlefieldId_, team, order, span, onClose);

		return true;
	}

	private void onClose(bool isError)
	{
		// The close coroutine starts whether isError is true or false.
		StartCoroutine("close", 0.0f);

		// AppStart時にRankingDialogを開く場合に備える
		if(StatusView.Instance != null)
		{
			StatusView.Instance.IsMask = false;
		}
		if(UIManager.instance != null)
		{
			UIManager.instance.blockInput = false;
		}
	}

	private void OnDestroy()
	{
		// Closing the ranking view here also covers the case where the dialog is destroyed before
		// onClose ran.
		HTMLRanking.close();

		// AppStart時にRankingDialogを開く場合に備える
		if(StatusView.Instance != null)
		{
			StatusView.Instance.IsMask = false;
		}
		if(UIManager.instance != null)
		{
			UIManager.instance.blockInput = false;
		}
	}
}
