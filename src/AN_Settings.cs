/*
 * Declares the int-backed enums used for settings, request results and event kinds. Several
 * members carry explicit values that differ from their declaration order, so casting raw integers
 * relies on those numbers and not on member position.
 */
using UnityEngine;

public enum AN_CameraCaptureType: int {
	Thumbnail = 0,
	FullSizePhoto = 1
}
public enum AN_PushNotificationService : int {
	Google = 0,
	OneSignal = 1,
	Parse = 2
}


/// <summary>
/// Yes is 0 and No is 1, so an unassigned AN_Bool field defaults to Yes.
/// </summary>
public enum AN_Bool : int {
	Yes = 0,
	No = 1
}

public enum AN_PlusBtnSize : int {
	SIZE_SMALL = 0,
	SIZE_MEDIUM  = 1,
	SIZE_TALL  = 2,
	SIZE_STANDARD  = 3
}

public enum AN_PlusBtnAnnotation : int {
	ANNOTATION_NONE = 0,
	ANNOTATION_BUBBLE = 1,
	ANNOTATION_INLINE  = 2,
}


public enum AN_InAppType : int {
	Consumable = 0,
	NonConsumable = 1,
	Subscription = 2
}

/// <summary>
/// RESULT_OK is -1, RESULT_CANCELED 0 and RESULT_FIRST_USER 1, which are Android's activity result
/// codes, so a raw result code can be cast straight to this enum.
/// </summary>
public enum AdroidActivityResultCodes : int {
	RESULT_OK = -1,
	RESULT_CANCELED = 0,
	RESULT_FIRST_USER = 1
}



public enum AN_LicenseRequestResult : int {
	RESULT_LICENSED = 0,
	RESULT_RETRY = 1,
	RESULT_NOT_LICENSED = 2,
	ERROR_CHECK_IN_PROGRESS = 3,
	ERROR_INVALID_PACKAGE_NAME = 4,
	ERROR_INVALID_PUBLIC_KEY = 5,
	ERROR_MISSING_PERMISSION = 6,
	ERROR_NON_MATCHING_UID = 7,
	ERROR_NOT_MARKET_MANAGED = 8,
	ERROR_UNKNOWN = 9
}

/// <summary>
/// Granted is 0 and denied is -1, which are Android's PackageManager permission constants.
/// </summary>
public enum AN_PermissionState: int  {
	PERMISSION_GRANTED = 0,
	PERMISSION_DENIED = -1
}

public enum AndroidCameraImageFormat: int  {
	JPG = 0,
	PNG = 1
}


/// <summary>
/// Values start at 1, so a default-initialized value of this enum or of AN_SoomlaEventType is 0,
/// which names no member.
/// </summary>
public enum AN_SoomlaSocialProvider: int  {
	FACEBOOK = 1,
	TWITTER = 2,
	GOOGLE = 3,
	INSTAGRAM = 4
}

public enum AN_SoomlaEventType: int  {
	SOOMLA_EVENT_STARTED = 1,
	SOOMLA_EVENT_FINISHED = 2,
	SOOMLA_EVENT_CNACELED = 3,
	SOOMLA_EVENT_FAILED = 4
}
