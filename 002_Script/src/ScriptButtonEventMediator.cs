/*
 * Stores a callback and its argument; call passes the argument to the callback, and does nothing
 * before setup.
 */
using UnityEngine;
public class ScriptButtonEventMediator : MonoBehaviour
{
	public delegate void Callback(object argv);

	private Callback callback_;
	private object argv_;
	
	public void setup(Callback callback, object argv)
	{
			
		callback_ = callback;
		argv_ = argv;	
	}

	public void call()
	{
		if(callback_ == null)
			return;
		callback_(argv_);
	}
}
