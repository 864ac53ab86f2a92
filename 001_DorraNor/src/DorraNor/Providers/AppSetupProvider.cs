/*
 * Loads and caches the app's setup model. When the device is online, Initialize compares the setup
 * timestamp saved in settings with the one the server reports. It then either fetches a fresh
 * model from the web or reads the copy saved as JSON in app data. A fetched model is written to
 * that file and its timestamp to settings, so a later start can skip the download. The model and
 * the last error live in static properties that the label lookups read, so those lookups return
 * only their fallbacks until Initialize has set the model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Settings;
using RennoNia.Models.Extensions;
using RennoNia.Models.Shift;
using RennoNia.Models.UI;
using Xamarin.Essentials;

namespace DorraNor.Providers
{
    public static class AppSetupProvider
    {
        /// <summary>
        /// Local cache of the last fetched model; written only by LoadAppSetupModel and read by
        /// Initialize when the server timestamp is not newer.
        /// </summary>
        private static readonly string FilePath = Path.Combine(FileSystem.AppDataDirectory, "appsetup.json");
        // error from setup
        public static string? AppSetUpError { get; private set; }
        /// <summary>
        /// Stays null until an online Initialize sets it; a failed web load fills it with built-in
        /// defaults rather than leaving it null.
        /// </summary>
        public static AppSetupModel? AppSetupModel { get; private set; }

        public static async Task<bool> Initialize()
        {
            // app setup checks for internet connection
            if (CrossConnectivity.Current.IsConnected)
            {
                var context = new ApplicationModule.ApplicationContext();
                // Clears any error left by an earlier call, so a retry that succeeds returns true.
                AppSetUpError = string.Empty;
                // Starts true, so any missing piece forces a web reload: no saved timestamp, a
                // failed server call or a null server value.
                var reloadAppSetup = true;
                var appSetupLastUpdatedDateTimeUTCLocal = CrossSettings.Current.GetValueOrDefault(Constants.AppSetupLastUpdatedUTCKey, string.Empty).ToDateTime(Constants.DefaultDateTimeFormat);
                DateTime? databaseLastUpdatedDateTimeUTC = null;
                if (appSetupLastUpdatedDateTimeUTCLocal != null)
                {
                    // get ui last update datetime from database - will be database datetime not client datetime
                    var lastUpdatedResult = await context.uiController.GetTCAppSetupLastUpdatedDateTime();
                    if (lastUpdatedResult.IsSuccess)
                    {
                        databaseLastUpdatedDateTimeUTC = lastUpdatedResult.Model.ToDateTime(Constants.DefaultDateTimeFormat);
                        if (databaseLastUpdatedDateTimeUTC != null)
                        {
                            // Reloads only when the server value is strictly later: saved 10:00
                            // and server 11:00 reloads, while saved 10:00 and server 10:00 or
                            // 09:00 reads the file.
                            reloadAppSetup = databaseLastUpdatedDateTimeUTC > appSetupLastUpdatedDateTimeUTCLocal;
                        }
                    }
                }

                // reload data if app setup not last updated or db ui last updated is after app setup last updated
                if (reloadAppSetup)
                {
                    await LoadAppSetupModel(context);
                }
                else
                {
                    try
                    {
                        // A missing or malformed file throws here, and the catch falls back to a
                        // web load.
                        AppSetupModel = JsonConvert.DeserializeObject<AppSetupModel>(File.ReadAllText(FilePath));
                    }
                    catch
                    {
                        // in case the local file cannot be deserialized
                        await LoadAppSetupModel(context);
                    }
                }

                // update settings if app setup model is valid
                if (AppSetupModel != null)
                {
                    // Runs after the fallback defaults too, so a failed load still writes AU date
                    // culture and 24-hour time to settings.
                    CrossSettings.Current.AddOrUpdateValue(Constants.DateCultureKey, AppSetupModel.DateCulture);
                    CrossSettings.Current.AddOrUpdateValue(Constants.DisplayTimeFormatKey, AppSetupModel.DisplayTimeFormat);
                }
            }
            else
            {
                // initialize app setup error is no network
                AppSetUpError = Constants.NoNetworkMessage;
            }

            // if app setup error is not empty then app setup errored
            return string.IsNullOrEmpty(AppSetUpError);
        }

        /// <summary>
        /// Fetches the model from the server and keeps built-in defaults plus an error message on
        /// failure, then caches a successful result to the file; any error left in AppSetUpError
        /// makes Initialize return false.
        /// </summary>
        private static async Task LoadAppSetupModel(ApplicationModule.ApplicationContext context)
        {
            // load app setup from web
            var result = await context.uiController.AppSetupModel();
            if (result.IsSuccess)
            {
                AppSetupModel = result.Model;
                // store last updated UTC in settings to be used to determine if app setup has been refreshed
                CrossSettings.Current.AddOrUpdateValue(Constants.AppSetupLastUpdatedUTCKey, result.Model.AppSetupLastUpdatedUTC);
            }
            else
            {
                // load default values if error
                AppSetupModel = new AppSetupModel
                {
                    DateCulture = DateCultures.AU,
                    DisplayTimeFormat = DisplayTimeFormats.TwentyFourHour,
                    ShiftRoleDisplayItems = new List<ShiftRoleDisplayItem>(),
                    SystemLabels = new List<SystemLabelItem>(),
                    AppTitle = "TRAFFIC CONTROLLER"
                };
                AppSetUpError = result.ScriptException?.Message ?? "App setup could not be loaded.";
            }

            // Only a web result is cached, because a failed load has already set AppSetUpError, so
            // the defaults never reach the file.
            try
            {
                // save app setup model to file if there is no error
                if (string.IsNullOrEmpty(AppSetUpError))
                {
                    File.WriteAllText(FilePath, JsonConvert.SerializeObject(AppSetupModel));
                }
            }
            catch (Exception e)
            {
                // A failed write is reported as a setup error even though AppSetupModel already
                // holds the fetched data.
                AppSetUpError = e.Message;
            }
        }

        /// <summary>
        /// Maps the three known role types to the server-supplied display name, falling back to a
        /// built-in name when the list has no item of that type; an unknown, null or empty type, or
        /// no loaded list, gives an empty string.
        /// </summary>
        public static string GetShiftRoleDisplayName(string? shiftRoleType, bool plural = false)
        {
            var displayName = string.Empty;
            if (AppSetupModel != null && AppSetupModel.ShiftRoleDisplayItems != null && !string.IsNullOrEmpty(shiftRoleType))
            {
                var shiftRoleItems = AppSetupModel.ShiftRoleDisplayItems;
                switch(shiftRoleType)
                {
                    case "Supervisor":
                        var supervisorRole = shiftRoleItems.FirstOrDefault(r => r.RoleType == "Supervisor");
                        displayName = supervisorRole != null ? supervisorRole.Name : "Supervisor";
                        break;
                    case "TeamLeader":
                        var teamLeaderRole = shiftRoleItems.FirstOrDefault(r => r.RoleType == "TeamLeader");
                        displayName = teamLeaderRole != null ? teamLeaderRole.Name : "Team Leader";
                        break;
                    case "Controller":
                        var controllerRole = shiftRoleItems.FirstOrDefault(r => r.RoleType == "Controller");
                        displayName = controllerRole != null ? controllerRole.Name : "Traffic Controller";
                        break;
                }
            }

            // Plural only appends "s", so "Team Leader" becomes "Team Leaders"; an empty result
            // stays empty.
            if (!string.IsNullOrEmpty(displayName) && plural)
            {
                displayName += "s";
            }

            return displayName;
        }

        /// <summary>
        /// Returns defaultValue unless a system label with exactly this key exists; a match
        /// replaces the default with its singular or plural value, whatever that value is.
        /// </summary>
        public static string GetDisplayLabel(string labelKey, string defaultValue, bool plural = false)
        {
            var displayLabel = defaultValue;
            if (AppSetupModel != null && AppSetupModel.SystemLabels != null && AppSetupModel.SystemLabels.Any())
            {
                var label = AppSetupModel.SystemLabels.FirstOrDefault(l => l.LabelKey == labelKey);
                if (label != null)
                {
                    displayLabel = plural ? label.PluralLabelValue : label.LabelValue;
                }
            }

            return displayLabel;
        }
    }
}
