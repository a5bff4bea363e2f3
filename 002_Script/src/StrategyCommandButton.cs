/*
 * Groups several UIButtons that share one invoke target, method name and enabled flag, all set
 * through the write-only properties. Visibility is handled separately: setAllDisabled hides every
 * button's renderer and collider, and the base updateState then shows only the first button. Awake
 * hides all the buttons before Start fetches Strategy.Instance.
 */
using UnityEngine;

public class StrategyCommandButton : MonoBehaviour
{
	public UIButton[] buttons_;
	protected Strategy strategy_;

	void Awake()
	{
		setAllDisabled();
	}
		
	void Start()
	{
		strategy_ = Strategy.Instance;
	}
		
	public MonoBehaviour scriptWithMethodToInvoke
	{
		set
		{
			foreach (UIButton button in buttons_)
			{
				button.scriptWithMethodToInvoke = value;
			}
		}
	}
		
	public string methodToInvoke
	{
		set
		{
			foreach (UIButton button in buttons_)
			{
				button.methodToInvoke = value;
			}
		}
	}
		
	public bool controlIsEnabled
	{
		set
		{
			foreach (UIButton button in buttons_)
			{
				button.controlIsEnabled = value;
			}
		}
	}
		
	public virtual void updateState()
	{
		// With an empty buttons_ array, updateState changes nothing.
		if (0 == buttons_.Length)
		{
			return;
		}
				
		setAllDisabled();
		buttons_[0].gameObject.renderer.enabled = true;
		if (null != buttons_[0].gameObject.collider)
		{
			buttons_[0].gameObject.collider.enabled = true;
		}				
	}
		
	protected void setAllDisabled()
	{
		foreach (UIButton button in buttons_)
		{
			button.gameObject.renderer.enabled = false;
						
			if (null != button.gameObject.collider)
			{
				button.gameObject.collider.enabled = false;
			}
		}
	}
}
