/*
 * Shows error-level log output in a draggable IMGUI window. While the component is enabled it
 * takes the engine log callback and drops Log and Warning entries. The rest go into a capped
 * message queue, one entry each for the message and its stack trace. Every append rebuilds the
 * displayed text and may scroll to the end. The window position is kept in a static, so a new
 * instance opens where the last one was dragged.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DebugLogWindow : MonoBehaviour
{
	public bool showWindow_;
	public GUISkin skin_;

	private Queue<string> messageQueue_ = new Queue<string>();
	private int logRotateSize_ = 128;
	private string logMessage_ = string.Empty;

	public Rect windowRect_
	= new Rect( 16, 650, 0, 500 );

	public float fontSize_ = 10;
	public Vector2 scrollPosition_ = Vector2.zero;

	public readonly string titleName_ = "Log";
	public readonly string skinName_ = "Log";

	//!< static.

	private static Vector2 lastPosition_g	= new Vector2( 16,650 );
	private static readonly string debugLogKeyName_g	= "DebugLog";

	//!< life cycle.

	void Awake()
	{
		windowRect_.x = lastPosition_g.x;
		windowRect_.y = lastPosition_g.y;
	}

	void OnEnable()
	{
		Application.RegisterLogCallback( HandleLog );
	}

	void OnDisable()
	{
		Application.RegisterLogCallback( null );
	}

	/// <summary>
	/// Only entries that are neither Log nor Warning reach print; a message and its stack trace
	/// each become their own queue entry.
	/// </summary>
	void HandleLog( string logString, string stackTrace, LogType type )
	{
		if( type == LogType.Log || type == LogType.Warning )
		{
			return;
		}
		if( logString != string.Empty )
		{
			print( logString );
		}
		if( stackTrace != string.Empty )
		{
			print( stackTrace );
		}
	}

	void OnGUI()
	{
		if( !showWindow_ )
		{
			return;
		}

		GUI.skin = skin_;
		windowRect_ = GUI.Window( 0, windowRect_, onDraw, titleName_ );

		lastPosition_g.x	   = windowRect_.x;
		lastPosition_g.y	   = windowRect_.y;
	}

	public void print( string msg )
	{
		// The check runs before enqueueing, so the queue peaks at 129 entries: at 129, one is
		// dropped and then one is added.
		if( messageQueue_.Count > logRotateSize_ )
		{
			messageQueue_.Dequeue();
		}
		messageQueue_.Enqueue( msg );

		logMessage_ = string.Empty;
		foreach( string tempMsg in messageQueue_ )
		{
			logMessage_ += tempMsg + "\r\n";
		}

		//	Scroll.
		if( messageQueue_.Count > windowRect_.height / fontSize_ )
		{
			// With the default 500-high window and font size 10, this runs past 50 lines. The
			// offset is the text height minus the window height plus one line, which scrolls to
			// the bottom.
			GUIContent content = new GUIContent( logMessage_ );
			GUIStyle style = skin_.GetStyle( skinName_ );
			scrollPosition_.y = style.CalcHeight( content, windowRect_.height ) - windowRect_.height + fontSize_;
		}
	}

	private void onDraw( int id )
	{
		GUI.skin = skin_;
		scrollPosition_ = GUILayout.BeginScrollView( scrollPosition_, GUILayout.MaxHeight( windowRect_.height ), GUILayout.ExpandHeight( false ) );
		GUILayout.TextField( logMessage_, GUILayout.ExpandHeight( true ) );
		GUILayout.EndScrollView();
		GUI.DragWindow();
	}
}
