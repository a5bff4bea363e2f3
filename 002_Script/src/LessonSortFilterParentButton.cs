/*
 * A parent button that opens a pop-up of sort/filter options. createButtons makes one hidden
 * option button per sortFilters_ entry under parentButtonPos_, labels each from the message table
 * and puts the first label on the parent. When opened, a "SortFilterRoot" window is created and
 * told this object's name plus the CreateButtons and ClearButtons method names. CreateButtons
 * moves the options into the window in a grid, and ClearButtons moves them back, hides them and
 * calls the manager's closeButton. The parent stays disabled while the pop-up is open.
 */
using UnityEngine;
using System.Collections;

public class LessonSortFilterParentButton : MonoBehaviour
{
	const int ButtonWidth_g = 180;
	private const int ButtonMergineW_g = 70;
	private const int ButtonMergineH_g = 110;
	/// <summary>
	/// Column_g is the number of options per row and StartY_g is the y of the first row, both used
	/// by CreateButtons.
	/// </summary>
	public int Column_g;
	public int StartY_g;
	
	private UIButton parentButton_;
	public Transform parentButtonPos_;
	public string[] sortFilters_;
	/// <summary>
	/// Set by createButtons to "category" or "arrival". It chooses the message key prefix and the
	/// method name each option calls.
	/// </summary>
	private string sortFilterType_ = "uninitialised";
	
	public delegate void Callback( LessonSortFilterParentButton parentButton );
	
	private void Awake()
	{
		this.parentButton_ = this.GetComponent<UIButton>();
	}
	
	public void setParentButtonCallback( LessonSortFilterParentButton.Callback callback )
	{
		// The callback receives this parent, which lets the manager track which pop-up is open.
		this.parentButton_.SetValueChangedDelegate(
			delegate( IUIObject obj ) {
				ServiceLocator<SoundPlayer>.Instance.sePlay( "se005" );
				callback.Invoke( this );
			}
		);
	}
	
	public void setText( string text )
	{
		this.parentButton_.spriteText.Text = text;
	}
	
	public void setControlEnabled( bool enable )
	{
		if( enable ) {
			this.parentButton_.spriteText.Color = Color.white;
			this.parentButton_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		} else {
			this.parentButton_.spriteText.Color = Color.gray;
			this.parentButton_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		}
	}
	
	public void switchingSortAndFilter( bool isOpen )
	{
		this.parentButtonPos_.gameObject.SetActiveRecursively( isOpen );
		
		if( isOpen ) {
			Hashtable fromCaller = new Hashtable();
			fromCaller.Add( "Script", this.name );
			fromCaller.Add( "CreateList", "CreateButtons" );
			fromCaller.Add( "ClearList", "ClearButtons" );
			ServiceLocator<WindowController>.Instance.create( "SortFilterRoot", string.Empty, fromCaller,
				true, false, false, null );
			
			this.parentButton_.SetControlState( UIButton.CONTROL_STATE.DISABLED );
		} else {
			this.parentButton_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		}
	}
	
	private void CreateButtons()
	{
		// Found by its instance name, since Instantiate appends "(Clone)" to the window prefab's
		// name.
		GameObject sortFilterRoot = GameObject.Find( "SortFilterRoot(Clone)" );
		
		UIButton[] buttons = this.parentButtonPos_.GetComponentsInChildren<UIButton>();
		int index = 0;
		foreach( UIButton button in buttons ) {
			button.transform.parent = sortFilterRoot.transform;
			Vector3 localPos = button.transform.localPosition;
			// With Column_g = 2 the row is 180*2 + 70*1 = 430 wide, so x = -215 + 250*(index % 2)
			// + 90, which puts index 0 at -125 and index 1 at 125. Integer division in y starts a
			// new row, 110 lower, every Column_g buttons.
			localPos.x = (float)( - ( ButtonWidth_g * Column_g + ButtonMergineW_g * ( Column_g -1 ) ) * 0.5f
				+ 250 * ( index % Column_g ) + 90 );
			localPos.y = (float)( StartY_g - ( ButtonMergineH_g * ( index / Column_g ) ) );
			localPos.z = -1f;
			button.transform.localPosition = localPos;
			index++;
		}
	}
	
	private void ClearButtons()
	{
		GameObject sortFilterRoot = GameObject.Find( "SortFilterRoot(Clone)" );
		
		UIButton[] buttons = sortFilterRoot.GetComponentsInChildren<UIButton>();
		foreach( UIButton button in buttons ) {
			button.transform.parent = this.parentButtonPos_.transform;
			button.gameObject.SetActiveRecursively( false );
		}
		
		this.parentButton_.SetControlState( UIButton.CONTROL_STATE.NORMAL );
		
		// Transform.Find with a leading slash searches from the scene root, so the manager must
		// sit at that exact path.
		LessonMissionSimpleStatusManager lessonManager = base.transform.Find( "/root/Lesson/LessonMissionSimpleStatusManager" ).GetComponent<LessonMissionSimpleStatusManager>();
		lessonManager.closeButton();
	}
	
	public void createButtons( LessonMissionSimpleStatusManager manager, Vector2 buttonSize, string sortFilterType )
	{
		this.sortFilterType_ = sortFilterType;
		for( int i = 0; i < this.sortFilters_.Length; ++i ) {
			LessonSortFilterButton button = this.createButton(
				manager, Vector3.down * ( buttonSize.y + 2 ) * ( i + 1 ), this.sortFilters_[i] );
			button.gameObject.SetActiveRecursively( false );
			
			if( 0 == i ) {
				// The first entry's label is shown on the parent, so sortFilters_[0] is the label
				// shown before any choice.
				this.setText( button.spriteText_.text );
			}
		}
	}

	private LessonSortFilterButton createButton(
		LessonMissionSimpleStatusManager manager, Vector3 localPosition, string sortFilterSubType )
	{
		GameObject sortFilterButtonPtr = (GameObject)GameObject.Instantiate(
			SceneResources.load<GameObject>( "sortFilterButton" ) );
		sortFilterButtonPtr.transform.parent = this.parentButtonPos_;
		sortFilterButtonPtr.transform.localPosition = localPosition;

		LessonSortFilterButton filterButton = sortFilterButtonPtr.GetComponent<LessonSortFilterButton>();
		filterButton.manager_ = manager;
		filterButton.sortFilterSubType_ = sortFilterSubType;
		
		string label = Singleton<MessageTableAccessor>.Instance.getMessage(
			"LESSON_MSG_" + this.sortFilterType_.ToUpperInvariant() + "_" + sortFilterSubType.ToUpperInvariant() );
		// Same suffix rule as updateCategoryFilterButtonText, so option labels and the parent text
		// match.
		if( "category" == this.sortFilterType_ && "all" != sortFilterSubType ) {
			label += Singleton<MessageTableAccessor>.Instance.getMessage( "LESSON_MSG_CATEGORY_ONLY_SUFFIX" );
		}
		filterButton.spriteText_.Text = label;
		
		// "category" or "arrival" matches the handler names on LessonSortFilterButton.
		filterButton.GetComponent<UIButton>().methodToInvoke = this.sortFilterType_.ToString();
		return filterButton;
	}
}
