/*
 * Keeps a list of the PageObject instances it creates. Create registers a new one, Remove drops a
 * given instance by reference, and Clear drops them all.
 */
using System.Collections.Generic;
using UnityEngine;

// ページング用のクラスです。
public class PageController : MonoBehaviour { 
	// Awakeは、たくの作成したゲームオブジェクトが初期化される時に呼ばれます。
	// この場合、リストを作成しているだけです。
	void Awake() {
		list_ = new List<PageObject>();
	}
	// 管理するページデータを破棄します。
	public void Clear() {
		list_.Clear();
	}
	// ページオブジェクトを生成して登録します。
	public PageObject Create(int maxItemNum, int dispItemNum) {
		PageObject page = new PageObject(maxItemNum, dispItemNum);
		list_.Add(page);
		return page;
	}

	// ページを削除します。
	// UIを使わなくなった場合に使用してください。例えばＵＩウインドウを閉じた時にウインドウで生成したページオブジェクトを削除してください。
	public void Remove( PageObject obj ) {
        // Searches from the end and removes only the first match it finds.
        for ( int i = list_.Count - 1; i >= 0; i-- ) {
			if (list_ [i] == obj) {
				list_.RemoveAt (i);
				break;
			}
		}
	}

    private List<PageObject> list_;
}
