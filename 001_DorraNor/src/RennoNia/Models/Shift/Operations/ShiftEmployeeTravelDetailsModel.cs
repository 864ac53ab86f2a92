/*
 * Carries the same four travel values as ShiftEmployeeModel with the same types: nullable
 * kilometres as shorts and hours as decimals.
 */
namespace RennoNia.Models.Shift.Operations
{
    public class ShiftEmployeeTravelDetailsModel
    {
        public short? TravelKms { get; set; }
        public decimal? TravelHours { get; set; }
        public short? PayTravelKms { get; set; }
        public decimal? PayTravelHours { get; set; }
    }
}
