// Stand-in for the push notification plug-in (SendDeviceToken): this host has no push service, so
// every registration answers an empty token; the button captions, the sender id and whether the
// server knows the device are only kept.
using UnityEngine;

/// <summary>
/// Push notification registration of the device. This host has no push service, so a
/// registration answers with an empty token; the rest is kept as state.
/// </summary>
public class SendDeviceToken : MonoBehaviour
{
	public delegate void Callback( string token );

	private static string negativeButton_ = string.Empty;
	private static string positiveButton_ = string.Empty;
	private static int notificationCount_ = 0;

	private string senderId_ = string.Empty;
	private bool bRegisteredOnServer_ = false;

	/// <summary>
	/// Captions of the notification dialog buttons.
	/// </summary>
	public static void setNegativeButton( string caption ) { negativeButton_ = caption; }
	public static void setPositiveButton( string caption ) { positiveButton_ = caption; }

	/// <summary>
	/// Clears the count of notifications received.
	/// </summary>
	public static void clearNotificationCount() { notificationCount_ = 0; }

	public void setup( string senderId )
	{
		senderId_ = senderId;
	}

	public void registNotification( Callback callback )
	{
		callback( string.Empty );
	}

	public void setRegisteredOnServer( bool isRegistered )
	{
		bRegisteredOnServer_ = isRegistered;
	}
}
