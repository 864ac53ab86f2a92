/*
 * Plain shapes for the user's profile and for finding the API address by company name.
 */
namespace RennoNia.Models.User
{
    public class ProfileModel
    {
        public string UserName { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        /// <summary>
        /// APIVersion is text, so any version comparison is left to the reader.
        /// </summary>
        public string APIVersion { get; set; }
        public bool ShowAppLeaveRequest { get; set; }
    }

    public class APIUrlRequest
    {
        public string Company { get; set; }
    }

    public class APIUrlResponse
    {
        public string APIUrl { get; set; }
    }
}
