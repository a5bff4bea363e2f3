/*
 * Base event button: Valid forwards to setValid and IsOpen to isOpen, both inert here.
 */
using UnityEngine;

public class PoliticEventButton : MonoBehaviour 
{
	public bool Valid
	{
		set {
			setValid(value);
		}	
	}
	
	public bool IsOpen
	{
		get {
			return isOpen();
		}	
	}
	
	protected virtual void setValid(bool valid)
	{
		
	}
	
	protected virtual bool isOpen()
	{
		return false;	
	}
}
