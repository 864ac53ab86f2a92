/*
 * Sends every API call through one shared HttpClient and turns replies into result objects.
 * Callback methods go through Send, which runs the call on the thread pool and reports back on the
 * main thread; Task methods await SendAsync with transport failures caught, so they come back as
 * failed GenericScriptResult values instead of exceptions. Each request reads the stored token
 * again and adds it as a bearer header when there is one. Authenticate is separate: it posts a
 * password grant to {apiUrl}/token and returns the raw reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using RennoNia.Models;
using RennoNia.Models.Core;
using DorraNor.Controllers;
using Xamarin.Forms;

namespace DorraNor.ApplicationModule
{
    /// <summary>
    /// The app's HTTP client: posts JSON with the stored bearer token and reads back
    /// GenericScriptResult replies; also signs in and registers the device with the push hub.
    /// </summary>
    public class ApplicationContext : IApplicationContext
    {
        /// <summary>
        /// Static, so every instance shares one connection pool and the 60-second limit; a timeout
        /// surfaces as an exception and is handled like any other transport failure.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public readonly ShiftController shiftController;
        public readonly ChecklistController checklistController;
        public readonly EmployeeController employeeController;
        public readonly UserController userController;
        public readonly UIController uiController;
        public readonly SMSController smsController;

        public ApplicationContext()
        {
            shiftController = new ShiftController(this);
            checklistController = new ChecklistController(this);
            employeeController = new EmployeeController(this);
            userController = new UserController(this);
            uiController = new UIController(this);
            smsController = new SMSController(this);
        }

        #region Sign in and push registration

        /// <summary>
        /// Posts a form-encoded password grant rather than JSON, and sends no bearer header because
        /// it does not go through SendAsync.
        /// </summary>
        public async Task<LoginResponseModel> Authenticate(string user, string password)
        {
            var apiUrl = CrossSettings.Current.GetValueOrDefault(Constants.apiUrlKey, string.Empty);
            try
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "password" },
                    { "username", user },
                    { "password", password }
                });
                var response = await httpClient.PostAsync($"{apiUrl}/token", form);
                var body = await response.Content.ReadAsStringAsync();
                if (response.IsSuccessStatusCode)
                {
                    // Token holds the whole reply body; ReadAccessToken later expects this JSON
                    // text under AccessTokenKey and takes access_token from it.
                    return new LoginResponseModel { IsSuccess = true, Token = body };
                }
                return new LoginResponseModel { IsSuccess = false, Error = ReadError(body, response) };
            }
            catch (Exception e)
            {
                // Any exception, a timeout included, becomes error "transport" with the
                // exception's message, so failure is reported only through the result.
                return new LoginResponseModel { IsSuccess = false, Error = new ErrorModel { error = "transport", error_description = e.Message } };
            }
        }

        /// <summary>
        /// Registers the stored push channel token with the push hub under this device's
        /// installation id (made on first use); returns the error text, empty on success.
        /// </summary>
        public async Task<string> RegisterDeviceToAzureNH()
        {
            var settings = CrossSettings.Current;
            var installationId = settings.GetValueOrDefault(Constants.NotificationHubInstallationIdKey, string.Empty);
            if (string.IsNullOrEmpty(installationId))
            {
                // The new id stays in memory until the hub call succeeds; after a failure the next
                // attempt makes yet another id.
                installationId = Guid.NewGuid().ToString();
            }
            // Platform is "apns" on iOS and "fcm" on every other platform, and the channel token
            // comes from the matching key; with no stored employee id the tag is just "employee:".
            var request = new
            {
                InstallationId = installationId,
                Platform = Device.RuntimePlatform == Device.iOS ? "apns" : "fcm",
                PushChannel = settings.GetValueOrDefault(Device.RuntimePlatform == Device.iOS ? Constants.IOSDeviceTokenKey : Constants.PushChannelTokenKey, string.Empty),
                Tags = new[] { $"employee:{settings.GetValueOrDefault(Constants.EmployeeIDKey, string.Empty)}" }
            };
            var apiUrl = settings.GetValueOrDefault(Constants.apiUrlKey, string.Empty);
            // Transport failures and non-200 replies arrive as a result with IsSuccess false, not
            // as exceptions.
            var result = await ExecutePostAPIAction<string>(apiUrl, "Notification", "RegisterDevice", request);
            if (!result.IsSuccess)
            {
                return result.ScriptException?.Message ?? "Push notification registration failed.";
            }
            settings.AddOrUpdateValue(Constants.NotificationHubInstallationIdKey, installationId);
            return string.Empty;
        }

        #endregion

        #region IApplicationContext

        /// <summary>
        /// Returns at once; the reply body is deserialized into TReturnType itself and handed to
        /// the callback on the main thread.
        /// </summary>
        public void ExecuteAPIAction<TReturnType>(string url, string controller, string action, object request, Action<TReturnType, string> callback)
        {
            // A factory rather than a built request, so building it happens inside SendAsync's try
            // along with the send.
            Send(() => new HttpRequestMessage(HttpMethod.Post, $"{url}/{controller}/{action}")
            {
                Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")
            }, callback);
        }

        public void ExecuteFileAPIAction<TReturnType>(string url, string controller, string action, FileUploadRequest request, Action<TReturnType, string> callback)
        {
            Send(() =>
            {
                // A null list is sent as an empty one, so the JSON part always carries a
                // FileUploadItems array.
                var items = request.FileUploadItems ?? new List<FileUploadItem>();
                // The streams go as file parts; the rest of the request goes as JSON beside them.
                var description = new JObject
                {
                    ["Parameters"] = request.Parameters == null ? null : JObject.FromObject(request.Parameters),
                    ["FileUploadItems"] = new JArray(items.Select(i => new JObject
                    {
                        ["FileName"] = i.FileName,
                        ["Parameters"] = i.Parameters == null ? null : JObject.FromObject(i.Parameters)
                    }))
                };
                // The JSON goes under the part name "request" and each stream under "file" with
                // its FileName, in the order of FileUploadItems.
                var content = new MultipartFormDataContent
                {
                    { new StringContent(description.ToString(Formatting.None), Encoding.UTF8, "application/json"), "request" }
                };
                foreach (var item in items)
                {
                    content.Add(new StreamContent(item.FileStream), "file", item.FileName);
                }
                return new HttpRequestMessage(HttpMethod.Post, $"{url}/{controller}/{action}") { Content = content };
            }, callback);
        }

        /// <summary>
        /// Wraps TReturnType in GenericScriptResult and passes catchTransport true, so only a 200
        /// body that fails to deserialize can still throw.
        /// </summary>
        public Task<GenericScriptResult<TReturnType>> ExecutePostAPIAction<TReturnType>(string url, string controller, string action, object request)
        {
            return SendAsync<GenericScriptResult<TReturnType>>(() => new HttpRequestMessage(HttpMethod.Post, $"{url}/{controller}/{action}")
            {
                Content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")
            }, true);
        }

        public Task<GenericScriptResult<TReturnType>> ExecuteGetAPIAction<TReturnType>(string url, string controller, string action, Dictionary<string, string> parameters)
        {
            // Keys and values are escaped and a null value becomes empty: {"id":"7","name":"a b"}
            // gives "?id=7&name=a%20b", and a null or empty dictionary adds no "?" at all.
            var query = parameters == null || parameters.Count == 0 ? string.Empty :
                "?" + string.Join("&", parameters.Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value ?? string.Empty)}"));
            return SendAsync<GenericScriptResult<TReturnType>>(() => new HttpRequestMessage(HttpMethod.Get, $"{url}/{controller}/{action}{query}"), true);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs the call off the main thread and hands the result back on it; a transport failure
        /// reaches the callback as a default result and its error text.
        /// </summary>
        private void Send<TReturnType>(Func<HttpRequestMessage> createRequest, Action<TReturnType, string> callback)
        {
            // Nothing awaits this task, so the callback is the only way the result comes back.
            Task.Run(async () =>
            {
                TReturnType result = default;
                string error = null;
                try
                {
                    // With catchTransport false, transport exceptions reach the catch below; a
                    // non-200 reply still returns normally as a failed object, so error stays null
                    // and the failure shows only inside result.
                    result = await SendAsync<TReturnType>(createRequest, false);
                }
                catch (Exception e)
                {
                    error = string.IsNullOrEmpty(e.Message) ? "The server could not be reached." : e.Message;
                }
                Device.BeginInvokeOnMainThread(() => callback(result, error));
            });
        }

        /// <summary>
        /// A reply other than 200 becomes a failed result carrying the server's message. With
        /// catchTransport a transport failure does too; without it the exception goes on.
        /// </summary>
        private async Task<TReturnType> SendAsync<TReturnType>(Func<HttpRequestMessage> createRequest, bool catchTransport)
        {
            string body;
            HttpResponseMessage response;
            try
            {
                var request = createRequest();
                // Read on every request, so a new sign-in takes effect at once; no stored token
                // means no Authorization header.
                var token = ReadAccessToken();
                if (!string.IsNullOrEmpty(token))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }
                response = await httpClient.SendAsync(request);
                body = await response.Content.ReadAsStringAsync();
            }
            catch (Exception e) when (catchTransport)
            {
                return Failed<TReturnType>(e.Message);
            }
            // Only 200 counts as success, so a 201 or 204 takes this path too; a 404 whose body
            // has no Message yields "404" followed by its reason phrase, such as "404 Not Found".
            if (response.StatusCode != HttpStatusCode.OK)
            {
                string message = null;
                try
                {
                    message = JsonConvert.DeserializeObject<HttpResponseErrorModel>(body)?.Message;
                }
                catch (JsonException)
                {
                }
                return Failed<TReturnType>(string.IsNullOrEmpty(message) ? $"{(int)response.StatusCode} {response.ReasonPhrase}" : message);
            }
            // This is outside the try, so a 200 body that is not valid JSON throws even when
            // catchTransport is true.
            return JsonConvert.DeserializeObject<TReturnType>(body);
        }

        /// <summary>
        /// Builds the failure as JSON and converts it, so it fits any TReturnType with IsSuccess
        /// and ScriptException.Message members; fields the type lacks are dropped.
        /// </summary>
        private static TReturnType Failed<TReturnType>(string message)
        {
            return new JObject
            {
                ["IsSuccess"] = false,
                ["ScriptException"] = new JObject { ["Message"] = message }
            }.ToObject<TReturnType>();
        }

        /// <summary>
        /// The whole token reply is stored at sign-in; only its access token is sent.
        /// </summary>
        private static string ReadAccessToken()
        {
            var stored = CrossSettings.Current.GetValueOrDefault(Constants.AccessTokenKey, string.Empty);
            if (string.IsNullOrEmpty(stored))
            {
                return null;
            }
            try
            {
                // A stored {"access_token":"abc"} yields "abc"; JSON without that field yields
                // null and so no header.
                return JsonConvert.DeserializeObject<Token>(stored)?.access_token;
            }
            catch (JsonException)
            {
                // Text that is not JSON is taken to be the token itself and sent as it is.
                return stored;
            }
        }

        private static ErrorModel ReadError(string body, HttpResponseMessage response)
        {
            try
            {
                // The reply's own error is used only when it has an error_description; otherwise,
                // for example a 400 with an empty body, the result is error "400" with the reason
                // phrase.
                var error = JsonConvert.DeserializeObject<ErrorModel>(body);
                if (!string.IsNullOrEmpty(error?.error_description))
                {
                    return error;
                }
            }
            catch (JsonException)
            {
            }
            return new ErrorModel { error = ((int)response.StatusCode).ToString(), error_description = response.ReasonPhrase };
        }

        #endregion
    }
}
