/// <summary>
/// Base for state machines tied to one building: it stores the building and forwards a click to the
/// base class's call as clickSignal_g.
/// </summary>
public class PoliticBuildingFSMBase : PoliticFSMBase
{
	protected const int clickSignal_g = 0;
	
	protected PoliticBuilding building_;

	protected PoliticBuildingFSMBase(PoliticMap map, PoliticBuilding building) : base(map)
	{
		building_ = building;
	}

	/// <summary>
	/// シグナル ： クリック通知
	/// </summary>
	public void onClick()
	{
		call(clickSignal_g);
	}
}
