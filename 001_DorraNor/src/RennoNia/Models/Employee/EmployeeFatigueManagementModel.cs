namespace RennoNia.Models.Employee
{
    /// <summary>
    /// Employee model for Fatigue Management View
    /// </summary>
    public class EmployeeFatigueManagementModel
    {
        /// <summary>
        /// Gets or sets the employee identifier.
        /// </summary>
        /// <value>
        /// The employee identifier.
        /// </value>
        public int EmployeeId { get; set; }

        /// <summary>
        /// Gets or sets the fatigue management days.
        /// </summary>
        /// <value>
        /// The fatigue management days.
        /// </value>
        public int? FatigueManagementDays { get; set; }
    }
}
