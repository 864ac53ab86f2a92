/*
 * One employee's times on a shift docket, plus defaults, break minutes, comments and flags. Each
 * time is held as a date string with a separate nullable int offset.
 */
namespace RennoNia.Models.Shift.Docket
{
    public class ShiftDocketEmployeeModel
    {
        public int ShiftDocketEmployeeId { get; set; }
        public int ShiftDocketId { get; set; }
        public int ShiftEmployeeId { get; set; }
        public int WorkTypeId { get; set; }
        public string WorkTypeName { get; set; }

        public string EmployeeName { get; set; }
        public bool Hire { get; set; }
        public bool CanEditHireEmployeeName { get; set; }

        /// <summary>
        /// TimeZone is kept as text beside the offsets. No conversion happens in this class.
        /// </summary>
        public string TimeZone { get; set; }

        /// <summary>
        /// Start, finish and break start each pair a string with a nullable int offset. Break
        /// length is a separate nullable minute count.
        /// </summary>
        public string StartDateTime { get; set; }
        public int? StartOffset { get; set; }
        public string FinishDateTime { get; set; }
        public int? FinishOffset { get; set; }

        public string BreakStartDateTime { get; set; }
        public int? BreakStartOffset { get; set; }
        public int? BreakMinutes { get; set; }

        public string DefaultStartDate { get; set; }
        public string DefaultFinishDate { get; set; }
        public string DefaultBreakStartDate { get; set; }

        public string Comments { get; set; }

        public bool MealAllowance { get; set; }

        /// <summary>
        /// Unlike the string times above, this one is a nullable DateTime.
        /// </summary>
        public System.DateTime? ScheduleStartDateTime { get; set; }

        public bool NoShow { get; set; }

        /// <summary>
        /// A raw byte array that stays null until set.
        /// </summary>
        public byte[] RowVersion { get; set; }
    }
}
