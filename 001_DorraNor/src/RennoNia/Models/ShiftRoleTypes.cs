/*
 * Groups string constants in two static classes. The role strings spell the ShiftRole enum member
 * names exactly, so ShiftRole.Supervisor.ToString() gives the same text as
 * ShiftRoleTypes.Supervisor.
 */
namespace RennoNia.Models
{
public static class ShiftRoleTypes
    {
        public const string Supervisor = "Supervisor";
        public const string TeamLeader = "TeamLeader";
        public const string Controller = "Controller";
    }


    public static class SystemLabelKeys
    {
        /// <summary>
        /// Unlike every other key here, this value differs from its constant's name: AB holds
        /// "A/B".
        /// </summary>
        public const string AB = "A/B";
        public const string ArrowBoard = "ArrowBoard";
        public const string ArrowBoardCategory = "ArrowBoardCategory";
        public const string ArrowBoardSchedule = "ArrowBoardSchedule";
        public const string ArrowBoardType = "ArrowBoardType";
        public const string ArrowBoardVMSBoard = "ArrowBoardVMSBoard";
        public const string Equipment = "Equipment";
        public const string RoofMountedArrowBoard = "RoofMountedArrowBoard";
        public const string RoofMountedArrowBoardUsed = "RoofMountedArrowBoardUsed";
        public const string SupplyArrowBoards = "SupplyArrowBoards";
        public const string Ticket = "Ticket";
        public const string TicketPhotosRequired = "TicketPhotosRequired";
    

    }


}
