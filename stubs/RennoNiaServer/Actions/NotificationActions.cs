// Stands in for the push hub registration behind the web API (the app's
// ApplicationContext.RegisterDeviceToAzureNH and PushNotificationRegistration.RegisterDevice):
// installations are kept in memory for the run, per company, by installation id.
using System.Collections.Generic;

namespace RennoNiaServer
{
    /// <summary>
    /// A device's push installation as the app sends it; EmployeeId is the signed-in user's.
    /// </summary>
    public class DeviceInstallation
    {
        public string InstallationId { get; set; }
        public string Platform { get; set; }
        public string PushChannel { get; set; }
        public List<string> Tags { get; set; }
        public int EmployeeId { get; set; }
    }

    public class NotificationActions : Actions
    {
        protected override void Register()
        {
            Post<DeviceInstallation>("Notification", "RegisterDevice", (ctx, installation) =>
            {
                if (string.IsNullOrEmpty(installation?.PushChannel))
                {
                    return Fail("The device has no push channel token.");
                }
                if (string.IsNullOrEmpty(installation.InstallationId))
                {
                    return Fail("The installation has no id.");
                }
                installation.EmployeeId = ctx.EmployeeId;
                ctx.Data<Dictionary<string, DeviceInstallation>>("Installations")[installation.InstallationId] = installation;
                return Ok(installation.InstallationId);
            });
        }
    }
}
