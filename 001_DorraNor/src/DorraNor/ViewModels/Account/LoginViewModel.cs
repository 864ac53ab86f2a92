/*
 * Drives the login screen. It gates login on push notification registration state kept in
 * settings, checks the three fields, looks up the company's API URL, authenticates, stores the
 * token, then registers for push notifications and navigates to setup. Busy doubles as the gate:
 * SetCanLogin sets Busy whenever login is not allowed, and Login returns at once while Busy is
 * true. Control runs from LoginCommand to Login, through the SetApiUrl callback, into
 * Authenticate. Failures reached after Busy is set show a message and clear it. Settings written
 * here, such as company and registration status, are read again by the profile screen.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Settings;
using RennoNia.Models;
using RennoNia.Models.Core;
using RennoNia.Models.Enums;
using RennoNia.Models.User;
using DorraNor.ApplicationModule;
using DorraNor.Services;
using Xamarin.Forms;

namespace DorraNor.ViewModels.Account
{
    public class LoginViewModel : ViewModelBase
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

        private string password;
        public string PassWord
        {
            get => password;
            set
            {
                if (string.Equals(password, value)) return;
                password = value;
                OnPropertyChanged(nameof(PassWord));
            }
        }

        private string companyName;
        public string CompanyName
        {
            get => companyName;
            set
            {
                if (string.Equals(companyName, value)) return;
                companyName = value;
                OnPropertyChanged(nameof(CompanyName));
            }
        }

        private bool canLogin;
        public bool CanLogin
        {
            get => canLogin;
            set
            {
                if (canLogin == value) return;
                canLogin = value;
                OnPropertyChanged(nameof(CanLogin));
            }
        }

        private bool validUserName;
        /// <summary>
        /// Bound by the view to flag the field. Validate sets it on each attempt, and
        /// InitialiseValidations resets it.
        /// </summary>
        public bool ValidUserName
        {
            get => validUserName;
            set
            {
                if (validUserName == value) return;
                validUserName = value;
                OnPropertyChanged(nameof(ValidUserName));
            }
        }

        private bool validPassword;
        public bool ValidPassword
        {
            get => validPassword;
            set
            {
                if (validPassword == value) return;
                validPassword = value;
                OnPropertyChanged(nameof(ValidPassword));
            }
        }

        private bool validCompany;
        public bool ValidCompany
        {
            get => validCompany;
            set
            {
                if (validCompany == value) return;
                validCompany = value;
                OnPropertyChanged(nameof(ValidCompany));
            }
        }

        private readonly ApplicationContext applicationContext;


        private ICommand loginCommand;
        public ICommand LoginCommand
        {
            get => loginCommand;
            set
            {
                if (Equals(loginCommand, value)) return;
                loginCommand = value;
                OnPropertyChanged(nameof(LoginCommand));
            }
        }

        public LoginViewModel()
        {
            // Runs before the context and command exist. It only reads settings and sets Busy and
            // CanLogin, so a device whose registration is still pending starts with Busy true and
            // Login ignored.
            CheckLoginStatus();
            applicationContext = new ApplicationContext();
            RegisterCommands();
            InitialiseValidations();
        }


        #region Validation Commands
        /// <summary>
        /// Recomputes readiness from stored settings and can be called again to refresh CanLogin
        /// and Busy.
        /// </summary>
        public void CheckLoginStatus()
        {
            SetCanLogin(GetCanLogin());
        }
        #endregion


        /// <summary>
        /// Busy is the inverse of canLogin, so passing false blocks Login through its Busy check as
        /// well as through CanLogin.
        /// </summary>
        public void SetCanLogin(bool canLogin)
        {
            Busy = !canLogin;
            CanLogin = canLogin;
        }


        #region Private Methods

        private void RegisterCommands()
        {
            // [Login] :-

            LoginCommand = new Command(Login);
        }

        /// <summary>
        /// ClearMessage runs before the Busy check, so a tap while busy still wipes the current
        /// message.
        /// </summary>
        private void Login()
        {
            ClearMessage();

            if (Busy)
            {
                return;
            }

            // Check if connected to internet.
            if (CrossConnectivity.Current.IsConnected)
            {
                // Validate updates the per-field flags even on failure so the view can mark empty
                // fields. Nothing else happens when it returns false.
                if (this.Validate())
                {
                    Busy = true;

                    // Initialise application ondevice settings for new installation.
                    App.IsFreshInstall();
                    
                    // Only surrounding whitespace is removed from the company. The trimmed form is
                    // used for the URL lookup and saved under CompanyKey, while UserName and
                    // PassWord go to Authenticate as typed.
                    var company = CompanyName.TrimStart().TrimEnd();

                    // Set api base url.
                    this.SetApiUrl(company, async set =>
                    {
                        // Authentication happens only inside this callback, and only when set is
                        // true, which means a non-empty API URL was saved.
                        if (set)
                        {
                            // Call login service.
                            LoginResponseModel response = await this.applicationContext.Authenticate(UserName, PassWord);

                            if (response.IsSuccess)
                            {
                                // Save access token along with its expiry date.
                                var settings = CrossSettings.Current;

                                // response.Token is a JSON string. It is parsed to read expires_in
                                // and employee_id, but stored whole under AccessTokenKey.
                                var token = JsonConvert.DeserializeObject<Token>(response.Token);

                                // Set token expiry date time.
                                var tokenExpiryDateTime = DateTime.Now.AddSeconds(token.expires_in);
                                                                
                                settings.AddOrUpdateValue(Constants.AccessTokenKey, response.Token);
                                settings.AddOrUpdateValue(Constants.TokenExpiryDateTimeKey, tokenExpiryDateTime);
                                settings.AddOrUpdateValue(Constants.EmployeeIDKey, token.employee_id);
                                settings.AddOrUpdateValue(Constants.CompanyKey, company);

                                // Register device to push notification service.
                                await this.RegisterPushNotifications();

                                // Setup application after login
                                NavigationService.AppSetupPage();

                                // Busy is cleared only after push registration has finished and
                                // setup navigation has been started. A registration error does not
                                // stop login; it is only recorded in settings.
                                Busy = false;
                            }
                            else
                            {
                                // The service's error_description is shown when an error object
                                // came back; otherwise a generic failure message is shown.
                                if (response.Error != null)
                                {
                                    SetMessage(response.Error.error_description, true);
                                    Busy = false;
                                }
                                else
                                {
                                    SetMessage("Login failed.", true);
                                    Busy = false;
                                }
                            }
                        }
                        else
                        {
                            // SetApiUrl has already shown the message for this case, so only Busy
                            // is released here.
                            Busy = false;
                        }
                    });                   
                }
            }
            else
            {
                SetMessage(Constants.NoNetworkMessage, true);                
            }
        }

        /// <summary>
        /// Looks up the API base URL for the company and reports through callback whether a
        /// non-empty URL was stored. A transport error, an unsuccessful result or an empty URL each
        /// show a message and report false.
        /// </summary>
        private void SetApiUrl(string company, Action<bool> callback)
        {
            var request = new APIUrlRequest
            {
                Company = company
            };

            this.applicationContext.shiftController.GetApiUrl(request, (result, error) =>
            {
                var isApiUrlSet = false;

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
                    var response = result.Model;
                    if (!string.IsNullOrEmpty(response.APIUrl))
                    {
                        CrossSettings.Current.AddOrUpdateValue(Constants.apiUrlKey, response.APIUrl);
                        isApiUrlSet = true;
                    }
                    else
                    {
                        // An empty URL overwrites any URL kept from an earlier login, so a later
                        // request cannot reach the previous company's server.
                        CrossSettings.Current.AddOrUpdateValue(Constants.apiUrlKey, string.Empty);
                        SetMessage("Invalid Company.", true);
                    }
                }

                callback.Invoke(isApiUrlSet);
            });
        }

        private void InitialiseValidations()
        {
            // All flags start true so that no field shows as invalid before the first login
            // attempt.
            ValidUserName = true;
            ValidPassword = true;
            ValidCompany = true;
        }

        // This method checks whether individual fields are valid or not.
        // The field validity state is used by XAML to show which field/s are invalid.
        private bool Validate()
        {
            // Only null or empty counts as missing, so whitespace-only input passes here. The
            // company is trimmed later in Login.
            ValidUserName = !string.IsNullOrEmpty(UserName);
            ValidPassword = !string.IsNullOrEmpty(PassWord);
            ValidCompany = !string.IsNullOrEmpty(CompanyName);

            if (ValidUserName && ValidPassword && ValidCompany)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        #region Device Readiness To Login
        /// <summary>
        /// Login is blocked when neither an installation id nor the platform's push channel token
        /// is stored, or when registration is recorded as InProgress. For example, a device with
        /// neither value saved waits. Platforms other than Android, UWP and iOS leave the token
        /// empty, so only the installation id can unblock them.
        /// </summary>
        private bool GetCanLogin()
        {
            // Make sure push notification registration is completed before Login is allowed.
            var notificationHubInstallationId = CrossSettings.Current.GetValueOrDefault(Constants.NotificationHubInstallationIdKey, null);
            var pushNotificationReadinessStatus = CrossSettings.Current.GetValueOrDefault(Constants.PushNotificationRegistrationStatusKey, null);

            var devicePushChannelToken = "";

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
                        
            if ((string.IsNullOrEmpty(notificationHubInstallationId) && string.IsNullOrEmpty(devicePushChannelToken)) || 
                pushNotificationReadinessStatus == PushNotificationRegistrationStatus.InProgress.ToString())
            {
                SetMessage("Waiting for Push Notification Registration to complete.", false);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Marks registration InProgress before the call, so GetCanLogin blocks login while it
        /// runs. It then stores the returned error text and the final status: Successful when the
        /// error is null or empty, otherwise Failed. The error is returned to the caller as well.
        /// </summary>
        private async Task<string> RegisterPushNotifications()
        {
            // Update InProgress status.
            CrossSettings.Current.AddOrUpdateValue(Constants.PushNotificationRegistrationStatusKey, PushNotificationRegistrationStatus.InProgress.ToString());

            var error = await this.applicationContext.RegisterDeviceToAzureNH();

            // Set error if there is any.
            CrossSettings.Current.AddOrUpdateValue(Constants.PushNotificationRegistrationErrorKey, error);

            // Set registration status.
            var currentStatus = string.IsNullOrEmpty(error) ?
                PushNotificationRegistrationStatus.Successful.ToString() : PushNotificationRegistrationStatus.Failed.ToString();

            CrossSettings.Current.AddOrUpdateValue(Constants.PushNotificationRegistrationStatusKey, currentStatus);

            return error;
        }

        #endregion

        #endregion


    }
}
