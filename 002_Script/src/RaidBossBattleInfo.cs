/*
 * Fills one attacker row of a raid boss battle from a Hashtable. The row shows the name through a
 * system-font label, the avatar icon by character and grade, the attack count, the total damage
 * and, when present, the last attack time. setUpEmpty hides all children but keeps the root object
 * active.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// レイドボス戦闘のアバター
/// </summary>
public class RaidBossBattleInfo : MonoBehaviour
{
    private const int fieldWidth_g = 410; /// 表示用ラベルのサイズ横幅
    private const int fieldHeight_g = 20; /// 表示用ラベルのサイズ縦幅
	public AsyncLoadSprite avatar;
	public TextMesh userName;
	GUIStyle style_;
    GUISysfontReplacer SysfontName_;

	public SpriteText attackCount;
	public SpriteText damage;
	public SpriteText lastAttackTime;
	
    private static readonly string NameKey_g        = "name";
	private static readonly string AvatarKey_g      = "avatar";
    private static readonly string AvatarGradeKey_g = "grade";
	private static readonly string CountKey_g       = "attackCount";
	public static readonly string DamageKey_g      = "totalDamage";
	public static readonly string LastAttackKey_g  = "lastDate";
	
	public void setUp ( Hashtable attackerHash )
	{
		gameObject.SetActiveRecursively( true );
		
		HashAccessor accessor = new HashAccessor( attackerHash );
		
		// The TextMesh is hidden and the name is drawn by GUISysfontReplacer, created once and
		// reused when setUp runs again. The Low layout gets a smaller font and offset.
		userName.gameObject.active = false;

        style_ = new GUIStyle(SceneResources.load<GUISkin>("ChatSkin").textField);
        Vector3 updatePosition;


        if (ServiceLocator<Configs>.Instance.Layout == Configs.LayoutType.Low)
        {
            style_.fontSize = 10;
            updatePosition = new Vector3(0.0f, 37.0f, -1.0f);
        }
        else
        {
            style_.fontSize = 18;
            updatePosition = new Vector3(2.0f, 40.0f, -1.0f);
        }
        style_.alignment = TextAnchor.LowerCenter;

        if (SysfontName_ == null)
        {
            SysfontName_ = new GUISysfontReplacer(gameObject, false);
        }
        SysfontName_.startSysfontGUI(new Rect(0.0f, 0.0f, fieldWidth_g, fieldHeight_g), -1.0f, style_, SysFontText.PivotAlignment.Right, true, null);
        SysfontName_.updateSysfont(accessor.getString(NameKey_g));
        SysfontName_.fontObject().transform.localPosition = updatePosition;

		string avatarName = accessor.getString( AvatarKey_g );
		int grade = accessor.getInt( AvatarGradeKey_g );
		ItemsTableAccessor itemAccessor = Singleton<ItemsTableAccessor>.Instance;
		string itemId = itemAccessor.getChara2ItemId( avatarName );
		avatar.load( AssetPathConverter.convertUnity3dUrl( itemAccessor.getIconName( itemId ) ) , grade );
		
		attackCount.Text = accessor.getInt( CountKey_g ).ToString();
		damage.Text = accessor.getLong( DamageKey_g ).ToString();
		
		double lastAttackDate = accessor.getDouble( LastAttackKey_g );
		
		// A last date of zero or less hides the time text and ends setup early.
		if( lastAttackDate <= 0 )
		{
			lastAttackTime.gameObject.active = false;
			return;
		}
		else
		{
			lastAttackTime.gameObject.active = true;
		}
		// lastDate is seconds since the Unix epoch, shifted by a fixed 9 hours and formatted with
		// the current culture's short time. For example, 3600 gives 01:00, which is shown as
		// 10:00.
		System.DateTime attackDate = new DateTime ( 1970 , 1 , 1 , 0 , 0 , 0 ,0 );
		attackDate = attackDate.AddSeconds( lastAttackDate );
		attackDate = attackDate.AddHours( 9 );
		lastAttackTime.Text = attackDate.ToShortTimeString();
	}
	
	public void setUpEmpty ()
	{
		gameObject.SetActiveRecursively( false );
		gameObject.active = true;
	}
	
}
