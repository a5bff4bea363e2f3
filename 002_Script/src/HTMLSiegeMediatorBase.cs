/*
 * Keeps a protected debug flag, set through setDebug, for derived mediators.
 */
using UnityEngine;

// 攻城戦で使うメディエータの基底クラス

public class HTMLSiegeMediatorBase : HTMLCore {
	protected bool bDebug;

	public HTMLSiegeMediatorBase() {}

	// デバッグモードの設定
	public void setDebug(bool isDebug) {
		bDebug = isDebug;
	}
}
