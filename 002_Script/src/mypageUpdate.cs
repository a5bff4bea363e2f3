/*
 * Base class for my page sections, with empty virtual hooks for setup, init, update and playVoice;
 * term only clears isLoaded_. Setting IsLoading blocks UI input while it is true, and UIManager is
 * touched only when the value changes.
 */
using UnityEngine;
using System.Collections;

public class mypageUpdate : MonoBehaviour
{
	protected bool isLoaded_ = false;
	private bool isLoading_ = false;
	
	protected bool IsLoading
	{
		set {
			if (isLoading_ == value)
			{
				return;
			}
			isLoading_ = value;
			UIManager.instance.blockInput = value;
		}
		get {
			return isLoading_;
		}
	}
	
	public virtual void setup()
	{
		
	}
	
	public virtual void init(string id, int no)
	{
		
	}
	
	public virtual void term()
	{
		isLoaded_ = false;
	}
	
	public virtual void update(Hashtable hash)
	{
		
	}
	
	public virtual void playVoice()
	{
		
	}
}
