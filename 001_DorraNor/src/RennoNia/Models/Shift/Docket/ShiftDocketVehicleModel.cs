/*
 * A vehicle on a docket, with driver text, roof-mounted arrow board flags and row version bytes.
 */
namespace RennoNia.Models.Shift.Docket
{
    public class ShiftDocketVehicleModel
    {
        public int ShiftDocketVehicleId { get; set; }
        public string Type { get; set; }
        public string Rego { get; set; }
        public string Driver { get; set; }
        public bool RoofMountedArrowBoard { get; set; }
        /// <summary>
        /// Nullable, so it can be left unanswered, unlike the plain bool RoofMountedArrowBoard.
        /// </summary>
        public bool? RoofMountedArrowBoardUsed { get; set; }
        public byte[] RowVersion { get; set; }
    }
}
