/*
 * Holds a battle's kind, its siege stage and whether a friend helps, as plain settable properties
 * with no checks.
 */
using UnityEngine;


public class BattleCategory 
{
	public enum Category
	{
		None = 0 ,
		VS ,
		Tenkawakeme ,
		Replay,
		Siege,
		Strategy,
		Enemy,
		Boss,
		KingMonster,
		OutBreak,
		Akirasetsu,
		Gigantic,
	}
	
	public enum SiegeCategory
	{
		One = 0,
		Two,
		Final,
	}
	
	
	/// <summary>
	/// Fields start at zero, so a new instance reads Category.None and SiegeCategory.One until they
	/// are set.
	/// </summary>
	private Category category_;
	private bool bFriendHelp;
	private SiegeCategory _siegeCategory;
	
	public Category category
	{
		get{ return category_;}
		set{ category_ = value;}
	}
	
	public bool FriendHelp
	{
		get{ return bFriendHelp;}
		set{ bFriendHelp = value;}
	}
	
	public SiegeCategory siegeCategory
	{
		get{ return _siegeCategory;}
		set{ _siegeCategory = value;}
	}
	
	
}
