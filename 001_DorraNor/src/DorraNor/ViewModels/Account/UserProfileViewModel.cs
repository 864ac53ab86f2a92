/*
 * Backs the profile screen. It shows push notification registration state read from settings,
 * loads the user's profile from the server into bindable properties along with app and device
 * details, and offers re-registration and logout. The constructor only reads registration state
 * and builds the command; GetUserProfile must be called separately to fetch profile data. Busy
 * keeps GetUserProfile calls from overlapping and is set when re-registration starts.
 * SetPushNotificationRegistration clears it again, so refreshing the registration display also
 * ends that busy state. LogOut invalidates the stored access token and returns to the login
 * screen.
 */
using System;
using System.Windows.Input;
using Plugin.Connectivity;
using Plugin.Settings;
using RennoNia.Models;
using RennoNia.Models.Enums;
using RennoNia.Models.User;
using DorraNor.ApplicationModule;
using DorraNor.Notifications;
using DorraNor.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DorraNor.ViewModels.Account
{
    public class UserProfileViewModel : ViewModelBase
    {
        private string userName;
        public string UserName
        {
            get => userName;
            set
            {
                if (string.Equals(userName, value)) return;
                userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        private int employeeId;
        /// <summary>
        /// Filled from the server profile; it stays 0 until GetUserProfile succeeds.
        /// </summary>
        public int EmployeeId
        {
            get => employeeId;
            set
            {
                if (employeeId == value) return;
                employeeId = value;
                OnPropertyChanged(nameof(EmployeeId));
            }
        }

        private string employeeName;
        public string EmployeeName
        {
            get => employeeName;
            set
            {
                if (string.Equals(employeeName, value)) return;
                employeeName = value;
                OnPropertyChanged(nameof(EmployeeName));
            }
        }

        private string companyCode;
        /// <summary>
        /// Taken from the company saved at login, not from the server response.
        /// </summary>
        public string CompanyCode
        {
            get => companyCode;
            set
            {
                if (string.Equals(companyCode, value)) return;
                companyCode = value;
                OnPropertyChanged(nameof(CompanyCode));
            }
        }

        private string appBuildVersion;
        public string AppBuildVersion
        {
            get => appBuildVersion;
            set
            {
                if (string.Equals(appBuildVersion, value)) return;
                appBuildVersion = value;
                OnPropertyChanged(nameof(AppBuildVersion));
            }
        }

        private string apiVersion;
        public string APIVersion
        {
            get => apiVersion;
            set
            {
                if (string.Equals(apiVersion, value)) return;
                apiVersion = value;
                OnPropertyChanged(nameof(APIVersion));
            }
        }

        private string appVersionNumber;
        public string AppVersionNumber
        {
            get => appVersionNumber;
            set
            {
                if (string.Equals(appVersionNumber, value)) return;
                appVersionNumber = value;
                OnPropertyChanged(nameof(AppVersionNumber));
            }
        }

        private string deviceManufacturer;
        public string DeviceManufacturer
        {
            get => deviceManufacturer;
            set
            {
                if (string.Equals(deviceManufacturer, value)) return;
                deviceManufacturer = value;
                OnPropertyChanged(nameof(DeviceManufacturer));
            }
        }

        private string deviceOSVersion;
        public string DeviceOSVersion
        {
            get => deviceOSVersion;
            set
            {
                if (string.Equals(deviceOSVersion, value)) return;
                deviceOSVersion = value;
                OnPropertyChanged(nameof(DeviceOSVersion));
            }
        }

        private string deviceModel;
        public string DeviceModel
        {
            get => deviceModel;
            set
            {
                if (string.Equals(deviceModel, value)) return;
                deviceModel = value;
                OnPropertyChanged(nameof(DeviceModel));
            }
        }

        private string deviceName;
        public string DeviceName
        {
            get => deviceName;
            set
            {
                if (string.Equals(deviceName, value)) return;
                deviceName = value;
                OnPropertyChanged(nameof(DeviceName));
            }
        }

        private bool showAppLeaveRequest;
        public bool ShowAppLeaveRequest
        {
            get => showAppLeaveRequest;
            set
            {
                if (showAppLeaveRequest == value) return;
                showAppLeaveRequest = value;
                OnPropertyChanged(nameof(ShowAppLeaveRequest));
            }
        }

        private string pushNotificationStatus;
        /// <summary>
        /// Holds the stored status text, or "Unknown" when no status was saved, for example before
        /// any registration attempt.
        /// </summary>
        public string PushNotificationStatus
        {
            get => pushNotificationStatus;
            set
            {
                if (string.Equals(pushNotificationStatus, value)) return;
                pushNotificationStatus = value;
                OnPropertyChanged(nameof(PushNotificationStatus));
            }
        }
        private string pushNotificationError;
        /// <summary>
        /// Holds the error text from the last registration attempt. It reads as empty when none was
        /// saved.
        /// </summary>
        public string PushNotificationError
        {
            get => pushNotificationError;
            set
            {
                if (string.Equals(pushNotificationError, value)) return;
                pushNotificationError = value;
                OnPropertyChanged(nameof(PushNotificationError));
            }
        }

        private bool canRegisterPushNotifications;
        /// <summary>
        /// True only when the stored status is Failed. It also serves as the can-execute check of
        /// RegisterPushnotificationCommand.
        /// </summary>
        public bool CanRegisterPushNotifications
        {
            get => canRegisterPushNotifications;
            set
            {
                if (canRegisterPushNotifications == value) return;
                canRegisterPushNotifications = value;
                OnPropertyChanged(nameof(CanRegisterPushNotifications));
            }
        }


        private string pushNotificationDeviceToken;
        /// <summary>
        /// Shows the platform's stored push token. It is null when that token was never saved, and
        /// empty on other platforms.
        /// </summary>
        public string PushNotificationDeviceToken
        {
            get => pushNotificationDeviceToken;
            set
            {
                if (string.Equals(pushNotificationDeviceToken, value)) return;
                pushNotificationDeviceToken = value;
                OnPropertyChanged(nameof(PushNotificationDeviceToken));
            }
        }

        private readonly ApplicationContext applicationContext;


        private ICommand registerPushnotificationCommand;
        public ICommand RegisterPushnotificationCommand
        {
            get => registerPushnotificationCommand;
            set
            {
                if (Equals(registerPushnotificationCommand, value)) return;
                registerPushnotificationCommand = value;
                OnPropertyChanged(nameof(RegisterPushnotificationCommand));
            }
        }

        /// <summary>
        /// No network call happens here, so profile fields stay empty until GetUserProfile
        /// succeeds.
        /// </summary>
        public UserProfileViewModel()
        {
            this.applicationContext = new ApplicationContext();

            Initialise();
        }

        /// <summary>
        /// Returns at once while Busy is set. When offline it only shows the no-network message.
        /// When online, the callback fills the properties through Update and sets Loaded on
        /// success, shows a message on failure, and clears Busy in every case.
        /// </summary>
        public void GetUserProfile()
        {
            ClearMessage();

            if (Busy)
            {
                return;
            }

            if (CrossConnectivity.Current.IsConnected)
            {
                Busy = true;

                // Call business logic layer.
                this.applicationContext.userController.GetUserProfile((result, error) =>
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        SetMessage(error, true);
                    }
                    else if (!result.IsSuccess)
                    {
                        SetMessage(result.ScriptException.Message, true);
                    }
                    else
                    {
                        Update(result.Model);
                        Loaded = true;
                    }

                    Busy = false;
                });
            }
            else
            {
                SetMessage(Constants.NoNetworkMessage, true); 
            }
        }


        #region Push notification registration.

        public void SetPushNotificationRegistration()
        {
            // A missing error reads as empty text.
            this.PushNotificationError = CrossSettings.Current.GetValueOrDefault(Constants.PushNotificationRegistrationErrorKey, "");

            var currentStatus = CrossSettings.Current.GetValueOrDefault(Constants.PushNotificationRegistrationStatusKey, "Unknown");
            this.PushNotificationStatus = currentStatus;

            // Re-registration is offered only after a recorded failure. InProgress, Successful and
            // Unknown all leave it off.
            this.CanRegisterPushNotifications = currentStatus == PushNotificationRegistrationStatus.Failed.ToString();

            // Device channel token/id.

            var devicePushChannelToken = "";

            // Uses the same platform split as the login screen: Android and UWP read the push
            // channel token, iOS reads its device token, and any other platform keeps an empty
            // string.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                case Device.UWP:
                    devicePushChannelToken = CrossSettings.Current.GetValueOrDefault(Constants.PushChannelTokenKey, null);
                    break;
                case Device.iOS:
                    devicePushChannelToken = CrossSettings.Current.GetValueOrDefault(Constants.IOSDeviceTokenKey, null);
                    break;
            }

            this.PushNotificationDeviceToken = devicePushChannelToken;

            // RegisterPushNotifications sets Busy and only this method and GetUserProfile's
            // callback clear it, so refreshing registration state ends the busy display.
            if (this.Busy)
            {
                this.Busy = false;
            }
        }

        #endregion

        #region Private Methods

        private void Initialise()
        {
            SetPushNotificationRegistration();
            
            RegisterCommands();
        }

        /// <summary>
        /// Mixes server data with local values. The company comes from settings saved at login, the
        /// build and app versions from the running app, and the manufacturer, OS version, model and
        /// name from the device.
        /// </summary>
        private void Update(ProfileModel model)
        {
            UserName = model.UserName;
            EmployeeId = model.EmployeeId;
            EmployeeName = model.EmployeeName;
            
            AppBuildVersion = Configuration.AppBuildVersion;
            APIVersion = model.APIVersion;
            CompanyCode = CrossSettings.Current.GetValueOrDefault(Constants.CompanyKey, string.Empty);
            ShowAppLeaveRequest = model.ShowAppLeaveRequest;
            AppVersionNumber = VersionTracking.CurrentVersion;
            DeviceManufacturer = DeviceInfo.Manufacturer;
            DeviceOSVersion = DeviceInfo.VersionString;
            DeviceModel = DeviceInfo.Model;
            DeviceName = DeviceInfo.Name;
        }

        /// <summary>
        /// Nulls the stored token and moves its expiry one minute into the past, so the saved
        /// expiry has already passed. Other settings such as company, employee id and API URL are
        /// kept.
        /// </summary>
        public void LogOut()
        {
            var settings = CrossSettings.Current;

            // Clear access token along with its expiry date.
            var tokenExpiryDateTime = DateTime.Now.AddMinutes(-1);

            settings.AddOrUpdateValue(Constants.AccessTokenKey, null);
            settings.AddOrUpdateValue(Constants.TokenExpiryDateTimeKey, tokenExpiryDateTime);
            

            NavigationService.Login();
        }

        /// <summary>
        /// Offline, nothing happens and no message is shown. Online, Busy is set and registration
        /// is handed to the platform's IPushNotificationService, and this method does not wait for
        /// it.
        /// </summary>
        private void RegisterPushNotifications()
        {
            // Check if connected to internet.
            if (CrossConnectivity.Current.IsConnected)
            {
                Busy = true;
                DependencyService.Get<IPushNotificationService>().RegisterPushNotifications();
            }
        }

        private void RegisterCommands()
        {
            // The command can run only while CanRegisterPushNotifications is true, that is, after
            // a recorded failure.
            RegisterPushnotificationCommand = new Command(RegisterPushNotifications, () => CanRegisterPushNotifications);
        }

        #endregion
    }
}
