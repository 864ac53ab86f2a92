using System;
using System.IO;
using DorraNor.ApplicationModule;
using DorraNor.Phone;
using Plugin.Settings;
using RennoNiaServer;
using Xunit;

// Forms, the phone's main queue and its dialogs are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorraNor.Tests
{
    /// <summary>
    /// The stub server in this process and a phone on a fresh data folder pointed at it.
    /// </summary>
    public sealed class TestPhone : IDisposable
    {
        public Server Server { get; }
        public PhoneSession Phone { get; private set; }
        public string DataFolder { get; }

        public TestPhone()
        {
            DataFolder = Directory.CreateTempSubdirectory("dorranor-").FullName;
            Environment.SetEnvironmentVariable("DORRANOR_DATA", DataFolder);
            Server = Server.Start("http://127.0.0.1:0");
            CrossSettings.Current.AddOrUpdateValue(Configuration.BaseUrlKey, Server.Url);
            Phone = new PhoneSession(typeof(DorraNor.Droid.MainActivity));
        }

        public string Launch() => Phone.Launch();

        /// <summary>
        /// Starts the app again on the same data folder, as a second start of the phone would.
        /// </summary>
        public string Restart()
        {
            Phone.Quit();
            Phone = new PhoneSession(typeof(DorraNor.Droid.MainActivity));
            return Phone.Launch();
        }

        /// <summary>
        /// Runs the commands in turn and returns the last screen.
        /// </summary>
        public string Do(params string[] commands)
        {
            string screen = null;
            foreach (var command in commands)
            {
                screen = Phone.Do(command);
            }
            return screen;
        }

        /// <summary>
        /// First start and sign-in; returns the screen once the shell is open.
        /// </summary>
        public string LogIn(string company = "acme", string user = "jsmith", string password = "acme123")
        {
            Launch();
            return Do($"type Username {user}", $"type Password {password}", $"type Company {company}", "tap Login");
        }

        public static string Setting(string key) => CrossSettings.Current.GetValueOrDefault(key, null);

        public void Dispose()
        {
            // Pages of a closed app must not answer the next test's messages (MessagingCenter is static).
            Phone.Quit();
            Server.Dispose();
        }
    }
}
