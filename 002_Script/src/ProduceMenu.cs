/*
 * Moves a produce menu to a tapped screen point for one building, submits the chosen product to it
 * and runs the callback, then returns the menu to the position it had in Awake.
 */
using UnityEngine;

public class ProduceMenu : MonoBehaviour
{
	public delegate void Callback();

	public Camera camera_;

	private ProduceMenu.Callback callback_;

	private PoliticBuilding building_;

	private Vector3 startPos_;

	private void Awake()
	{
		this.startPos_ = base.transform.position;
	}

	/// <summary>
	/// Ignored while a building is already shown, or when the callback or the building is null; the
	/// menu is placed 5 units in front of the camera.
	/// </summary>
	public void ShowProductMenu(Vector3 screenpos, PoliticBuilding building, ProduceMenu.Callback callback)
	{
		if (this.building_ != null)
		{
			return;
		}
		if (callback == null)
		{
			return;
		}
		if (building == null)
		{
			return;
		}
		this.building_ = building;
		this.callback_ = callback;
		Vector3 position = new Vector3(screenpos.x, screenpos.y, 5f);
		base.transform.position = this.camera_.ScreenToWorldPoint(position);
	}

	public void returnPos()
	{
		base.transform.position = this.startPos_;
		this.callback_ = null;
		this.building_ = null;
	}

	/// <summary>
	/// Requires ShowProductMenu to have run first, since building_ and callback_ are used without a
	/// check.
	/// </summary>
	public void setProduce(string produce)
	{
		this.building_.submitProduce(produce);
		this.callback_();
	}

	public void productDaikon()
	{
		this.setProduce("daikon0");
		this.returnPos();
	}

	public void productKome()
	{
		this.setProduce("kome0");
		this.returnPos();
	}

	/// <summary>
	/// Cancelling submits an empty product string before the menu returns to its start.
	/// </summary>
	public void Cancel()
	{
		this.setProduce(string.Empty);
		this.returnPos();
	}
}
