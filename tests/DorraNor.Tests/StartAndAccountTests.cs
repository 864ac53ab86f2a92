/*
 * Drives the app through a stub server and a scripted phone to check the start and account flows:
 * first launch, sign-in, refused sign-ins, reuse of the stored app setup, and the profile page.
 * Each test builds its own TestPhone, sends text commands such as "type", "tap", "tab" and
 * "answer", and checks the returned screen text, the phone settings read through
 * TestPhone.Setting, and the data in the server's store. Settings live in the shared CrossSettings
 * store, so a test can write one directly before acting, as the no-network and failed-registration
 * cases do. Restart launches the app again on the same data folder, which is how the later-start
 * cases are reached.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using RennoNia.Models.Enums;
using RennoNia.Models.UI;
using RennoNiaServer;
using Xamarin.Forms;
using Xunit;

namespace DorraNor.Tests
{
    /// <summary>
    /// The start issue's jobs: first start with the push token, log in, app setup, profile.
    /// </summary>
    public class StartAndAccountTests
    {
        [Fact]
        public void FirstStartStoresThePushTokenAndEnablesLogin()
        {
            using var test = new TestPhone();

            var screen = test.Launch();

            Assert.Contains("# Login", screen);
            Assert.Contains("[Button Login]", screen);
            // The Login button must be shown without the "(disabled)" mark, so it is enabled once
            // the first start has stored a push token.
            Assert.DoesNotContain("[Button Login] (disabled)", screen);
            Assert.False(string.IsNullOrEmpty(TestPhone.Setting(Constants.PushChannelTokenKey)));
            // No one has signed in yet, so the token is stored but not yet uploaded.
            Assert.Equal(PushNotificationRegistrationStatus.PushChannelTokenSetButNotUploaded.ToString(), TestPhone.Setting(Constants.PushNotificationRegistrationStatusKey));
        }

        [Fact]
        public void LogInStoresTheSignInRegistersThePushTokenAndOpensTheShell()
        {
            using var test = new TestPhone();

            test.LogIn();
            var screen = test.Do("tab Profile");

            Assert.Contains("Profile", screen);
            Assert.Contains("John Smith", screen);
            // The API URL is the server URL with the company code appended, so "acme" gives Url +
            // "/acme".
            Assert.Equal(test.Server.Url + "/acme", TestPhone.Setting(Constants.apiUrlKey));
            Assert.Equal("12", TestPhone.Setting(Constants.EmployeeIDKey));
            Assert.Equal("acme", TestPhone.Setting(Constants.CompanyKey));
            Assert.Contains("access_token", TestPhone.Setting(Constants.AccessTokenKey));
            Assert.Equal(Color.FromHex("#E65100"), (Color)Application.Current.Resources[Constants.AppThemePrimaryColourKey]);
            var installations = test.Server.Store.Data<Dictionary<string, DeviceInstallation>>("acme", "Installations");
            // Exactly one installation must be registered for the company, and its push channel
            // must be the token stored at first start.
            var installation = Assert.Single(installations.Values);
            Assert.Equal(TestPhone.Setting(Constants.PushChannelTokenKey), installation.PushChannel);
            Assert.Equal(installation.InstallationId, TestPhone.Setting(Constants.NotificationHubInstallationIdKey));
            Assert.Equal(PushNotificationRegistrationStatus.Successful.ToString(), TestPhone.Setting(Constants.PushNotificationRegistrationStatusKey));
        }

        [Fact]
        public void LogInRefusesEmptyFieldsUnknownCompanyWrongPasswordAndNoNetwork()
        {
            using var test = new TestPhone();
            test.Launch();

            var screen = test.Do("tap Login");
            Assert.Contains("Username is required.", screen);
            Assert.Contains("Password is required.", screen);
            Assert.Contains("Company is required.", screen);

            // Commands run in order and only the last screen is returned; the username typed here
            // stays in its field for the later attempts.
            screen = test.Do("type Username jsmith", "type Password acme123", "type Company nowhere", "tap Login");
            Assert.Contains("Invalid Company.", screen);
            // An unset key is treated like an empty one, so an unknown company must not leave any
            // API URL stored.
            Assert.Equal(string.Empty, TestPhone.Setting(Constants.apiUrlKey) ?? string.Empty);

            screen = test.Do("type Company acme", "type Password wrong", "tap Login");
            Assert.Contains("The user name or password is incorrect.", screen);
            Assert.Null(TestPhone.Setting(Constants.AccessTokenKey));

            // With the "StubNetworkOff" setting on, even the correct password fails with the
            // no-network message and the login page stays.
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("StubNetworkOff", "true");
            screen = test.Do("type Password acme123", "tap Login");
            Assert.Contains(Constants.NoNetworkMessage, screen);
            Assert.Contains("# Login", screen);
        }

        [Fact]
        public void LaterStartReusesTheStoredAppSetupUnlessTheServersIsNewer()
        {
            using var test = new TestPhone();
            test.LogIn();
            // The app fixes the file's path once per process, in the data folder of its first start.
            var file = (string)typeof(DorraNor.Providers.AppSetupProvider).GetField("FilePath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var stored = JsonConvert.DeserializeObject<AppSetupModel>(File.ReadAllText(file));
            // The stored copy gets a colour the server does not send, so seeing it after the
            // restart shows the local file was used.
            stored.AppThemeColour = "#123456";
            File.WriteAllText(file, JsonConvert.SerializeObject(stored));

            test.Restart();
            Assert.Equal(Color.FromHex("#123456"), (Color)Application.Current.Resources[Constants.AppThemePrimaryColourKey]);

            // Giving the server's setup a later last-updated time makes it newer than the stored
            // copy, so the next start replaces it and the server's #E65100 returns.
            test.Server.Store.Data<AppSetupModel>("acme", "AppSetup").AppSetupLastUpdatedUTC = "01/01/2030 00:00:00";
            test.Restart();
            Assert.Equal(Color.FromHex("#E65100"), (Color)Application.Current.Resources[Constants.AppThemePrimaryColourKey]);
        }

        [Fact]
        public void ProfileRegistersPushAgainSwitchesTheMediaPluginAndLogsOut()
        {
            using var test = new TestPhone();
            test.LogIn();
            var screen = test.Do("tab Profile");
            Assert.Contains("Company Code", screen);
            Assert.DoesNotContain("Register Push Notifications", screen);

            // A failed registration offers to register again; the retry goes to the hub.
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue(Constants.PushNotificationRegistrationStatusKey, PushNotificationRegistrationStatus.Failed.ToString());
            // The profile is visited and the app restarted, so the button is checked on a page
            // built after the Failed status was written.
            screen = test.Do("tab Profile");
            test.Restart();
            screen = test.Do("tab Profile");
            Assert.Contains("[Button Register Push Notifications]", screen);
            screen = test.Do("tap Register Push Notifications");
            Assert.DoesNotContain("Register Push Notifications", screen);
            Assert.Equal(PushNotificationRegistrationStatus.Successful.ToString(), TestPhone.Setting(Constants.PushNotificationRegistrationStatusKey));

            // Switching stores the Essentials media plugin in the settings and flips the button
            // label to offer the old plugin.
            screen = test.Do("tap Switch to New Camera Plugin");
            Assert.Contains("[Button Switch to Old Camera Plugin]", screen);
            Assert.Equal(Constants.XamarinEssentialsMediaPlugin, TestPhone.Setting(Constants.XamarinMediaPluginKey));

            screen = test.Do("tap Log Out");
            // Log Out first asks for confirmation; answering it returns to the login page and
            // clears the stored access token.
            Assert.Contains("ALERT Log Out", screen);
            screen = test.Do("answer Log Out");
            Assert.Contains("# Login", screen);
            Assert.Null(TestPhone.Setting(Constants.AccessTokenKey));
        }
    }
}
