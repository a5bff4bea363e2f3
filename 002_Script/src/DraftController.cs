using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ドラフトコントロール
/// </summary>
public class DraftController
{
	/// <summary>
	/// ドラフトパラメータリスト
	/// </summary>
	private Dictionary<uint, DraftParameter> dic_ = new Dictionary<uint, DraftParameter>();

#region public methods

	/// <summary>
	/// 管理クラスを生成する
	/// </summary>
	/// <returns>管理クラスを返却</returns>
	/// <param name="draftId">Draft identifier.</param>
	/// <param name="amount">労働者数</param>
	public DraftParameter create(string draftId, int amount)
	{
		// The key is the CRC32 of the draft id, so the same id always maps to the same key.
		uint no 				= CRC32.Compute(draftId);
		DraftParameter param 	= new DraftParameter(no, draftId, amount);
		// Add throws if the id, or another id with the same CRC32, is already registered.
		dic_.Add(no, param);
		return param;
	}

	/// <summary>
	/// DraftParameterを取り除く
	/// </summary>
	/// <param name="key">Key.</param>
	public void removeParam(uint key)
	{
		// A missing key is ignored.
		dic_.Remove(key);
	}
	
	/// <summary>
	/// DraftParameterのamountを更新する
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="amount">更新amount数.</param>
	public DraftParameter updateAmount(uint key, int amount)
	{
		// Throws KeyNotFoundException for a key that was never created or was already removed.
		DraftParameter param 	= dic_[key];
		param.Amount 			= amount;
		// Zero or negative removes the entry and returns null, so callers must drop their
		// reference.
		if (amount <= 0)
		{
			removeParam(key);
			param = null;
		}
		return param;
	}
	
#endregion public methods
}
