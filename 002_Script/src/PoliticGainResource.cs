/*
 * Holds one reward picked up on the map: an amount, a UI target object, the user status to credit,
 * an animation name and a display name. The base class credits Amount to status under key_, which
 * the gold, iron, food and wood subclasses set. The exp subclass credits experience instead and
 * then runs an optional callback. The item-like subclasses only pick an animation name and
 * override getGainResource with an empty body, so crediting one of them changes nothing. Tactics
 * and souls look up their animation in a static table and fall back to a fixed name. Callers must
 * assign status and Amount before getGainResource runs.
 */
using UnityEngine;
using System.Collections.Generic;

//リソースを表してる基本クラス
public class PoliticGainResource
{
	/// <summary>
	/// Status key the base getGainResource credits; only the four basic resource subclasses assign
	/// it, so it stays null in the others.
	/// </summary>
	protected string key_;

	public PoliticGainResource()
	{
	}
	
	public int Amount { get; set; }
	public GameObject TargetObj { get; set; }
	public UserStatus status { get; set; }

	/// <summary>
	/// Reads key_ and Amount at call time, so both must be set by then, and status must not be
	/// null.
	/// </summary>
	public virtual void getGainResource()
	{
		status.addResourceValue(key_, Amount);
	}
	
	public string ResourcesAnimName { get; set; }
	public string ResourceName { get; set; }
}

public class PoliticGainResourceGold : PoliticGainResource
{
	public PoliticGainResourceGold() : base()
	{
		key_ = UserStatus.resourcesGoldKeyName_g;
		ResourcesAnimName = "ui1_550_030_1";
		ResourceName = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_GOLD");
	}
	
	public override void getGainResource()
	{
		base.getGainResource();
	}
}

public class PoliticGainResourceIron : PoliticGainResource
{
	public PoliticGainResourceIron() : base()
	{
		key_ = UserStatus.resourcesIronKeyName_g;
		ResourcesAnimName = "ui1_550_033_1";
		ResourceName = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_IRON");
	}
	
	public override void getGainResource()
	{
		base.getGainResource();
	}
}

public class PoliticGainResourceFood : PoliticGainResource
{
	public PoliticGainResourceFood() : base()
	{
		key_ = UserStatus.resourcesFoodKeyName_g;
		ResourcesAnimName = "ui1_550_032_1";
		ResourceName = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_FOOD");
	}
	
	public override void getGainResource()
	{
		base.getGainResource();
	}
}

public class PoliticGainResourceWood : PoliticGainResource
{
	public PoliticGainResourceWood() : base()
	{
		key_ = UserStatus.resourcesWoodKeyName_g;
		ResourcesAnimName = "ui1_550_031_1";
		ResourceName = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_WOOD");
	}
	
	public override void getGainResource()
	{
		base.getGainResource();
	}
}

/// <summary>
/// Sets no key_ and overrides crediting to add experience rather than a keyed resource.
/// </summary>
public class PoliticGainResourceExp : PoliticGainResource
{
	public delegate void Callback();

	private Callback callback_;
	
	public PoliticGainResourceExp() : base()
	{
		ResourcesAnimName = "ui1_550_046_1";
		ResourceName = Singleton<MessageTableAccessor>.Instance.getMessage("SYSTEM_MSG_EXP");
	}
	
	/// <summary>
	/// The callback runs only after experience has been added; with none set, only experience
	/// changes.
	/// </summary>
	public override void getGainResource()
	{
		status.addExpValue(Amount);
		if(callback_ != null)
			callback_();
	}
	
	/// <summary>
	/// Holds a single callback, so a later call replaces the earlier one.
	/// </summary>
	public void setEraseCall(Callback callback)
	{
		callback_ = callback;
	}
}

/// <summary>
/// The creator sets ResourceName from the item table; the empty override means pickup credits
/// nothing through this object.
/// </summary>
public class PoliticGainResourceCharacter : PoliticGainResource
{
	public PoliticGainResourceCharacter() : base()
	{
		ResourcesAnimName = "ui1_550_070_1";
	}
	public override void getGainResource()
	{
	}
}

public class PoliticGainResourceTactics : PoliticGainResource
{
	/// <summary>
	/// Shared by every instance and filled once by the static constructor before the first instance
	/// constructor runs.
	/// </summary>
	static Dictionary<string, string> animNameTable_;

	/// <summary>
	/// Rank "S" maps to "ui1_550_053_1"; a rank not in the table, for example "D", gets the
	/// fallback, while a null rank makes ContainsKey throw.
	/// </summary>
	public PoliticGainResourceTactics(string rank) : base()
	{
		if(animNameTable_.ContainsKey(rank))
			ResourcesAnimName = animNameTable_[rank];
		else
			ResourcesAnimName = "ui1_550_035_1";
	}
	
	static PoliticGainResourceTactics()
	{
		animNameTable_ = new Dictionary<string, string>();
		animNameTable_.Add("SS", "ui1_550_054_1");
		animNameTable_.Add("S" , "ui1_550_053_1");
		animNameTable_.Add("A" , "ui1_550_052_1");
		animNameTable_.Add("B" , "ui1_550_051_1");
		animNameTable_.Add("C" , "ui1_550_050_1");
	}
	
	public override void getGainResource()
	{
	}
}

public class PoliticGainResourceSouls : PoliticGainResource
{
	static Dictionary<string, string> animNameTable_;
	
	/// <summary>
	/// Keyed by item id; an unknown id falls back to the same animation as the first table entry.
	/// </summary>
	public PoliticGainResourceSouls(string resourceId) : base()
	{
		if(animNameTable_.ContainsKey(resourceId))
			ResourcesAnimName = animNameTable_[resourceId];
		else
			ResourcesAnimName = "ui1_550_069_1";
	}
	
	static PoliticGainResourceSouls()
	{
		animNameTable_ = new Dictionary<string, string>();
		animNameTable_.Add("item11_0001101", "ui1_550_069_1");	//H魂
		animNameTable_.Add("item11_0001701", "ui1_550_080_1");	//G魂
		animNameTable_.Add("item11_0001501", "ui1_550_088_1");	//U魂
	}
	
	public override void getGainResource()
	{
	}
}

/// <summary>
/// Like each item type below it, it only chooses an animation, and its empty override credits
/// nothing on pickup.
/// </summary>
public class PoliticGainResourcePotion : PoliticGainResource
{
	public PoliticGainResourcePotion() : base()
	{
		ResourcesAnimName = "ui1_550_067_1";
	}
	
	public override void getGainResource()
	{
	}
}

public class PoliticGainResourceDoping : PoliticGainResource
{
	public PoliticGainResourceDoping() : base()
	{
		ResourcesAnimName = "ui1_550_068_1";
	}
	
	public override void getGainResource()
	{
	}
}

/// <summary>
/// Uses a fixed animation and leaves crediting empty.
/// </summary>
public class PoliticGainResourceBuildingFablic : PoliticGainResource
{
	public PoliticGainResourceBuildingFablic() : base()
	{
		ResourcesAnimName = "ui1_550_087_1";
	}
	
	public override void getGainResource()
	{
	}
}
public class PoliticGainResourceSkillExpItem : PoliticGainResource
{
	public PoliticGainResourceSkillExpItem() : base()
	{
		ResourcesAnimName = "ui1_550_091_1";
	}
	
	public override void getGainResource()
	{
	}
}
public class PoliticGainResourceBomb : PoliticGainResource
{
	public PoliticGainResourceBomb() : base()
	{
		ResourcesAnimName = "ui1_550_093_1";
	}
	
	public override void getGainResource()
	{
	}
}
public class PoliticGainResourceDraft : PoliticGainResource
{
	public PoliticGainResourceDraft() : base()
	{
		ResourcesAnimName = "ui1_550_095_1";
	}
	
	public override void getGainResource()
	{
	}
}
public class PoliticGainResourceConsumable : PoliticGainResource
{
	public PoliticGainResourceConsumable() : base()
	{
		ResourcesAnimName = "ui1_550_096_1";
	}
	
	public override void getGainResource()
	{
	}
}

/// <summary>
/// Uses a fixed animation and leaves crediting empty.
/// </summary>
public class PoliticGainResourceJewel : PoliticGainResource
{
	public PoliticGainResourceJewel() : base()
	{
		ResourcesAnimName = "ui1_550_097_1";
	}
	public override void getGainResource()
	{
	}
}
public class PoliticGainResourceEquip : PoliticGainResource
{
	public PoliticGainResourceEquip() : base()
	{
		ResourcesAnimName = "ui1_550_100_1";
	}
	public override void getGainResource()
	{
	}
}
