using System.Security.Cryptography.X509Certificates;

namespace RennoNia.Models.Enums
{
	public enum LeaveStatus
	{
		Requested,
		Approved,
		Declined
	}


    /// <summary>
    /// Numbering starts at 1, so a default of 0 matches no role.
    /// </summary>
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
        /// Set to 3 so it equals DayShift | NightShift numerically, though the enum is not marked
        /// as flags.
        /// </summary>
        DayAndNightShift = 3
    }
}
