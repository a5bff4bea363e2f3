/*
 * Shows a short message window that closes itself after aliveTime_g seconds, or when the mask
 * around it is tapped. Either path goes through onClose, which records a close result and starts
 * the base class's close coroutine.
 */
using UnityEngine;

public class InstantWindow : WindowBase
{
    public SpriteText	message_g;
	public float		aliveTime_g	= 3.0f;		// 自動で閉じるまでの時間

	float				count_;
	bool				isClose_;

	//-------------------------------------------------
	// 実装(My)

	void Update()
	{
		if (!isClose_)
		{
			count_	+= Time.deltaTime;
			if ( count_ >= aliveTime_g  )
			{
				onClose();
				isClose_	= true;
			}
		}
	}
	//-------------------------------------------------
	// 実装(Window)
	
	public override bool setup( WindowController.WindowParameter winParam )
	{
		string	messageIdOrText			= winParam.id;

		// Without a hash, the id is treated as a key into the message table; with a hash, it is
		// shown as literal text.
		if ( null == winParam.hash )
		{
			message_g.Text	= Singleton< MessageTableAccessor >.Instance.getMessage( messageIdOrText );
		}else{
			message_g.Text	= messageIdOrText;
		}

		setMaskCollisionCallback( new WindowMaskPanel.MaskCollisionCallback( onClose ) );

		return true;
	}

	//-------------------------------------------------
	// アクション

	private void	onClose()
	{
		// Setting isClose_ here stops the timer in Update, so a mask tap does not lead to a
		// second, timed close.
		isClose_					= true;
		result_.id					= WindowController.WindowResultId.close;
		StartCoroutine( "close", 0.0f );	
	}
}
