/*
 * Declares the fixed value sets the models share: leave and push-registration states, shift roles
 * and types, allowances, unavailable shifts, checklist answer types, message names and linked
 * record kinds. Some enums start at 1, so their default value 0 matches no member. LeaveStatus,
 * MessageTypes, PushNotificationRegistrationStatus and Entities number from 0.
 */
namespace RennoNia.Models.Enums
{
	public enum LeaveStatus
	{
		Requested,
		Approved,
		Declined
	}


    public enum ShiftRole
    {
        Supervisor = 1,
        TeamLeader = 2,
        Controller = 3
    }


    public enum ShiftType
    {
        Day = 1,
        Night = 2
    }

    /// <summary>
    /// Reuses two ShiftRole names with different numbers. Supervisor is 2 here but 1 in ShiftRole,
    /// so converting between the two enums by number does not keep the name.
    /// </summary>
    public enum TeamLeaderAllowances
    {
        TeamLeader = 1,
        Supervisor = 2
    } 

    public enum UnavailableShiftType
    {
        DayShift = 1,
        NightShift = 2,
        /// <summary>
        /// Equals DayShift | NightShift (1 | 2 = 3), although the enum is not marked [Flags].
        /// </summary>
        DayAndNightShift = 3
    }

    /// <summary>
    /// Message names sent through MessagingCenter between view models and pages.
    /// </summary>
    public enum MessageTypes
    {
        PushNotificationRegistrationCompleted,
        ForegroundPushNotificationReceived,
        LoadShifts,
        LoadShiftDetails,
        ConfirmShift,
        DeclineShift,
        LoadDocket,
        LoadDocketApproval,
        ApproveDocketConfirmation,
        DocketConcurrencyError,
        OnChecklistCreated,
        OnChecklistSaved,
        ChecklistSectionSelected,
        DeleteChecklistSectionConfirmation
    }

    public enum PushNotificationRegistrationStatus
    {
        InProgress,
        Successful,
        Failed,
        PushChannelTokenSetButNotUploaded
    }

    /// <summary>
    /// Checklist answer types, numbered as the server's ChecklistAnswerTypeId.
    /// </summary>
    public enum DataTypes
    {
        Text = 1,
        TextMultiLine = 2,
        Number = 3,
        Date = 4,
        Time = 5,
        Tickbox = 6,
        MultiSelectTickBoxes = 7,
        OptionButtons = 8,
        DropDownList = 9,
        Signature = 10,
        Drawing = 11,
        UniqueId = 12,
        Document = 13
    }

    /// <summary>
    /// Record types named in LinkedItem.Entity.
    /// </summary>
    public enum Entities
    {
        Employee,
        ShiftDocket,
        Checklist
    }
}
