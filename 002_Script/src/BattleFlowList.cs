/*
 * Holds named clip sets that subclasses declare by overriding createSequences and calling add.
 * getSequences clears the shared list and rebuilds it on each call, and returns that same list
 * instance as the public field.
 */
using System.Collections.Generic;

/// <summary>
/// BattleFlowクラスの継承先でシーケンス名等を宣言するためのクラス
/// </summary>
public class BattleFlowList
{
	public List< Clips > clips = new List< Clips >();

	/// <summary>
	/// シーケンスを作成
	/// </summary>
	/// <param name="callName">複数シーケンスを含んだ際に個別に呼んでもらう
	/// シーケンスの名称</param>
	protected void add( string callName, params string[] names )
	{
		clips.Add( new Clips( callName, names ) );
	}
	public void addInnerTimeline(string parentTimeLineName, string innerTimeLineName, string childTimelineName ) {}
	
	public List<BattleFlowList.Clips> getSequences(){
		// Clearing first keeps repeated calls from stacking duplicate sets.
		clips.Clear(); createSequences(); return clips;
	}
	
	/// <summary>
	/// シーケンスを定義する為の仮想関数
	/// </summary>
	protected virtual void createSequences()
	{
		// Base definitions give three sets; for example "Test02" holds two clip names.
		add( "Test01", "TestClip01" );
		add( "Test02", "TestClip02_1", "TestClip02_2" );
		add( "Test03", "TestClip03_1", "TestClip03_2", "TestClip03_3" );
	}

	/// <summary>
	/// クリップセットを定義するためのクラス
	/// </summary>
	public class Clips
	{
		public BattleTask mainTask = null;
		public string callName = string.Empty;
		public List< string > clipNames = new List< string >();
		public List< BattleTask > taskEvents = new List< BattleTask >();

		/// <summary>
		/// Names are copied in the order given; passing none leaves clipNames empty.
		/// </summary>
		public Clips( string callName, params string[] names )
		{
			this.callName = callName;
			foreach( string name in names )
			{
				clipNames.Add( name );
			}
		}
		public void add( params string[] names )
		{
			foreach( string name in names )
			{
				clipNames.Add( name );
			}
		}

		public void addTask( BattleTask task )
		{
			taskEvents.Add( task );
		}

		public void setMainTask( BattleTask task )
		{
			mainTask = task;
		}
	}
}
