/*
 * Tapjoy integration types: a listener for event send success or failure, and enums for display ad
 * sizes (pixel dimensions in Description) and view kinds.
 */
using System.ComponentModel;

public interface ITapjoyEvent {
	void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable);
	void SendEventFailed(TapjoyEvent tapjoyEvent, string error);
}

public enum TapjoyDisplayAdSize {
	[Description("320x50")]
	SIZE_320X50 = 0,
	[Description("640x100")]
	SIZE_640X100 = 1,
	[Description("768x90")]
	SIZE_768X90 = 2,
}

public enum TapjoyViewType {
	OFFERWALL = 0,
	FULL_SCREEN_AD = 1,
	DAILY_REWARD_AD = 2,
	VIDEO_AD = 3,
}
