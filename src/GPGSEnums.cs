public enum FB_PermissionStatus
{
    Granted,
    Declined
}
public enum FB_RequestActionType
{
    Send,
    AskFor,
    Turn,
    Undefined,
}
public enum FB_ProfileImageSize
{
    large,
    normal,
    small,
    square,
}
public enum FB_HttpMethod
{
    GET,
    POST,
    DELETE,
}
/// <summary>
/// No member is 0, so default(FB_Gender) has no name and fails Enum.IsDefined.
/// </summary>
public enum FB_Gender
{
    Male = 1,
    Female = 2,
}
public enum FB_AppRequestState
{
    Pending,
    Deleted,
}
public enum AndroidDialogResult
{
    YES,
    NO,
    RATED,
    REMIND,
    DECLINED,
    CLOSED
}
public enum GPLogLevel
{
    VERBOSE,
    INFO,
    WARNING,
    ERROR
}
public enum GP_InvitationType
{
    INVITATION_TYPE_REAL_TIME,
    INVITATION_TYPE_TURN_BASED,
}
public enum GPConnectionState
{
    STATE_UNCONFIGURED,
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED,
}
/// <summary>
/// The explicit values are the status codes themselves, so casting an int status depends on them.
/// Declaration order is not numeric order: SERVICE_UPDATING is 18.
/// </summary>
public enum GP_PlayServicesStatus
{
    SUCCESS = 0,
    SERVICE_MISSING = 1,
    SERVICE_UPDATING = 18,
    SERVICE_VERSION_UPDATE_REQUIRED = 2,
    SERVICE_DISABLED = 3,
    SERVICE_INVALID = 9,
};
/// <summary>
/// RESULT_OK is -1 and RESULT_CANCELED is 0, as in Android activity results, so an unset value
/// reads as cancelled rather than OK.
/// </summary>
public enum GP_GamesActivityResultCodes
{
    RESULT_OK                     = -1,
    RESULT_CANCELED               = 0,
    RESULT_FIRST_USER             = 1,
    RESULT_RECONNECT_REQUIRED     = 10001,
    RESULT_SIGN_IN_FAILED         = 10002,
    RESULT_LICENSE_FAILED         = 10003,
    RESULT_APP_MISCONFIGURED      = 10004,
    RESULT_LEFT_ROOM              = 10005,
    RESULT_NETWORK_FAILURE        = 10006,
    RESULT_SEND_REQUEST_FAILED    = 10007,
    RESULT_INVALID_ROOM           = 10008,
};
public enum GP_AppStateStatusCodes
{
    STATUS_OK                             = 0,
    STATUS_INTERNAL_ERROR                 = 1,
    STATUS_CLIENT_RECONNECT_REQUIRED      = 2,
    STATUS_NETWORK_ERROR_STALE_DATA       = 3,
    STATUS_NETWORK_ERROR_NO_DATA          = 4,
    STATUS_NETWORK_ERROR_OPERATION_DEFERRED = 5,
    STATUS_NETWORK_ERROR_OPERATION_FAILED = 6,
    STATUS_DEVELOPER_ERROR                = 7,
    STATUS_INTERRUPTED                    = 14,
    STATUS_TIMEOUT                        = 15,
    STATUS_WRITE_OUT_OF_DATE_VERSION      = 2000,
    STATUS_WRITE_SIZE_EXCEEDED            = 2001,
    STATUS_STATE_KEY_NOT_FOUND            = 2002,
    STATUS_STATE_KEY_LIMIT_EXCEEDED       = 2003
};
/// <summary>
/// An unset value is 0, which means MATCH_RESULT_WIN. The "no result yet" marker is
/// MATCH_RESULT_UNINITIALIZED at -1.
/// </summary>
public enum GP_TBM_ParticipantResult
{
    MATCH_RESULT_UNINITIALIZED = -1,
    MATCH_RESULT_WIN = 0,
    MATCH_RESULT_LOSS = 1,
    MATCH_RESULT_TIE = 2,
    MATCH_RESULT_NONE = 3,
    MATCH_RESULT_DISCONNECT = 4,
    MATCH_RESULT_DISAGREED = 5,
};
public enum GP_TBM_MatchStatus
{
    MATCH_STATUS_AUTO_MATCHING = 0,
    MATCH_STATUS_ACTIVE = 1,
    MATCH_STATUS_COMPLETE = 2,
    MATCH_STATUS_EXPIRED = 3,
    MATCH_STATUS_CANCELED = 4
};
public enum GP_TBM_MatchTurnStatus
{
    MATCH_TURN_STATUS_INVITED = 0,
    MATCH_TURN_STATUS_MY_TURN = 1,
    MATCH_TURN_STATUS_THEIR_TURN = 2,
    MATCH_TURN_STATUS_COMPLETE = 3,
};
public enum GP_TBM_MatchesSortOrder
{
    SORT_ORDER_MOST_RECENT_FIRST = 0,
    SORT_ORDER_SOCIAL_AGGREGATION = 1
};
/// <summary>
/// ROOM_VARIANT_DEFAULT is -1 among the statuses, and an unset value is 0, which means
/// ROOM_STATUS_INVITING.
/// </summary>
public enum GP_RTM_RoomStatus
{
    ROOM_VARIANT_DEFAULT = -1,
    ROOM_STATUS_INVITING = 0,          // Invitation are out, but no one's answered yet
    ROOM_STATUS_AUTO_MATCHING = 1,     // Waiting for the automatch to complete
    ROOM_STATUS_CONNECTING = 2,        // Waiting for players in the room to connect
    ROOM_STATUS_ACTIVE = 3             // Ready to go!
};
public enum GP_RTM_MessageType
{
    Reliable = 0,
    Unreliable = 1
};
/// <summary>
/// The implicit numbering gives RELIABLE 0 and UNRELIABLE 1, the same as GP_RTM_MessageType. Keep
/// both orders aligned if either is cast to the other.
/// </summary>
public enum GP_RTM_PackageType
{
    RELIABLE,
    UNRELIABLE
};
public enum GP_RTM_ParticipantStatus
{
    STATUS_NOT_INVITED_YET = 0,
    STATUS_INVITED = 1,
    STATUS_JOINED = 2,
    STATUS_DECLINED = 3,
    STATUS_LEFT = 4,
    STATUS_FINISHED = 5,
    STATUS_UNRESPONSIVE = 6
};
/// <summary>
/// Values start at 1, so an unset 0 matches no request type.
/// </summary>
public enum GPGameRequestType
{
    TYPE_GIFT = 1,
    TYPE_WISH = 2
};
public enum GooglePurchaseState
{
    PURCHASED,
    CANCELED,
    REFUNDED
}
/// <summary>
/// States start at 1, so an unset 0 is not a valid quest state.
/// </summary>
public enum GP_QuestState
{
    STATE_UPCOMING = 1, // The quest will start at a future date.
    STATE_OPEN = 2, // The quest is open and available for acceptance.
    STATE_ACCEPTED = 3, // The user has accepted the quest.
    STATE_COMPLETED = 4, // The user has completed the quest.
    STATE_EXPIRED = 5, // The quest has expired.
    STATE_FAILED = 6, // The quest has failed.  
};
public enum GP_QuestSortOrder 
{ 
    SORT_ORDER_RECENTLY_UPDATED_FIRST = 0, // Quest with most recent activity that the player has taken is the first entry.
    SORT_ORDER_ENDING_SOON_FIRST = 1 // Quests sorted by the ending time, with soonest ending time first.
};
public enum GPCollectionType
{
    GLOBAL,  //< Use the global leader boards
    FRIENDS, //< Use leader boards for friends only
};
/// <summary>
/// STATE_UNLOCKED is 0, so an unset value reads as unlocked.
/// </summary>
public enum GPAchievementState
{
    STATE_UNLOCKED = 0, // The achievement is unlocked.
    STATE_REVEALED = 1, // The achievement is revealed to the user, but not unlocked.
    STATE_HIDDEN = 2 // The achievement is hidden until revealed or unlocked.
};
public enum GPAchievementType
{
    TYPE_STANDARD = 0, // Standard achievement that can be unlocked. 
    TYPE_INCREMENTAL = 1 // Incremental achievement that can be incremented or unlocked.
};
public enum GoogleGender
{
    Unknown = 0, // The gender isn't known.
    Male = 1, // The player is male.
    Female = 2, // The player is female.
};
/// <summary>
/// Declared in reverse numeric order. TODAY is 0 and therefore the default.
/// </summary>
public enum GPBoardTimeSpan
{
    ALL_TIME = 2, // Return scores over the player's entire history.
    WEEK = 1, // Return scores over the last 7 days.
    TODAY = 0 // Return scores over the last 24 hours.
};
