/*
 * Runs one caller-supplied coroutine on this component and forwards each value it yields. When the
 * coroutine finishes, the component destroys its own GameObject; destroying the object earlier
 * stops the coroutine.
 */
using UnityEngine;
using System.Collections;

public class OneTimeCoroutineCaller : MonoBehaviour {

	public delegate IEnumerator Callback();

	public OneTimeCoroutineCaller() {}

	public void call( Callback function ) {
		StartCoroutine( "process", function );
	}

	IEnumerator process( Callback function ) {
		IEnumerator routine = function();
		while ( routine.MoveNext() ) {
			yield return routine.Current;
		}
		DestroyObject( gameObject );
	}

	void OnDestroy() {
		StopAllCoroutines();
	}

}
