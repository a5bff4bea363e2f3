/*
 * Base class for battle-log event handlers. analize checks that the enumerator's current process
 * exists and that its name equals the header given to the constructor, and only then calls the
 * virtual innerAnalize. interpret always forwards to innerInterpret. The subclass registers the
 * header "beginBattle" and leaves both hooks empty.
 */
using UnityEngine;

public class BattleEventIPBase
{
	protected int debugId = 12;
	private string headerName = string.Empty;
	
	public class Env
	{
		public BattleLogManager logManager;
	}
	
	public BattleEventIPBase(string headerName)
	{
		this.headerName = headerName;
	}
	
	public void analize(Env env, BattleLogManager.Process.ProcessEnumerator enm)
	{
		if ((null == enm.cur()) || !validateName(enm.cur().name)) { return; }
		
		innerAnalize(env, enm);
	}
	
	protected virtual void innerAnalize(Env env, BattleLogManager.Process.ProcessEnumerator enm)
	{}
	
	public void interpret()
	{
		innerInterpret();
	}
	
	protected virtual void innerInterpret()
	{}
	
	private bool validateName(string name)
	{
		// An empty header name never matches, so such a handler analyzes nothing and logs a
		// warning on every call.
		if ((headerName == string.Empty) || (headerName != name))
		{
			BattleDebug.LogWarning("name '" + name + "' does not consist with headerName '" + headerName + "'", debugId);
			return false;
		}
		
		BattleDebug.Log(name + " analizing...", debugId);
		return true;
	}
}

/*
 *  戦闘開始時に初期化処理をするためのログ
 */
public class BattleEventIP_Initialize : BattleEventIPBase
{
	public BattleEventIP_Initialize() : base("beginBattle")
	{}
	
	protected override void innerAnalize(Env env, BattleLogManager.Process.ProcessEnumerator enm)
	{}
	
	protected override void innerInterpret()
	{}
}
