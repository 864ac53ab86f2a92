namespace DorraNor.Models
{
    /// <summary>
    /// The device's position as sent with permits, dockets and checklists; LocationAvailable is
    /// false when none could be had.
    /// </summary>
    public class GeoLocationModel
    {
        public bool LocationAvailable { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? Longitude { get; set; }
        public string Address { get; set; }
    }
}
