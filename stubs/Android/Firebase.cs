// Stands in for Firebase.Iid and Firebase.Messaging (Xamarin.Firebase.Iid, .Messaging): the device's push token, the token-refresh service and the push-message service.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Firebase.Iid
{
    /// <summary>
    /// Hands out this install's token: made once, kept in the data folder of the phone.
    /// </summary>
    public class FirebaseInstanceId
    {
        static readonly object gate = new object();
        static FirebaseInstanceId instance;
        string token;
        string folder;

        public static FirebaseInstanceId Instance
        {
            get { lock (gate) return instance ??= new FirebaseInstanceId(); }
        }

        /// <summary>
        /// True when this run made the token (a fresh install) and no service was told yet.
        /// </summary>
        internal bool IsNew { get; set; }

        public string Token
        {
            get
            {
                lock (gate)
                {
                    var file = Path.Combine(DataFolder, "firebase-token.txt");
                    if (token != null && folder == DataFolder && File.Exists(file))
                        return token;
                    folder = DataFolder;
                    IsNew = !File.Exists(file);
                    if (!IsNew)
                        return token = File.ReadAllText(file).Trim();
                    // The shape of a real registration token: an instance id, a colon, then the key.
                    token = NewPart(11) + ":APA91b" + NewPart(134);
                    Directory.CreateDirectory(DataFolder);
                    File.WriteAllText(file, token);
                    return token;
                }
            }
        }

        static string DataFolder =>
            Environment.GetEnvironmentVariable("DORRANOR_DATA") is { Length: > 0 } data
                ? data
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dorranor-phone");

        static string NewPart(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";
            return new string(Enumerable.Range(0, length).Select(i => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
        }

        /// <summary>
        /// Once the app is loaded, tells each token-refresh service of the loaded assemblies about
        /// a token new to this install, on a background thread as the real service does.
        /// </summary>
        internal static Task NotifyIfNew()
        {
            var id = Instance;
            _ = id.Token;
            if (!id.IsNew)
                return Task.CompletedTask;
            id.IsNew = false;
            var services = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => typeof(FirebaseInstanceIdService).IsAssignableFrom(t) && !t.IsAbstract
                    && t.IsDefined(typeof(Android.App.ServiceAttribute), false))
                .ToList();
            return Task.Run(() =>
            {
                foreach (var type in services)
                    ((FirebaseInstanceIdService)Activator.CreateInstance(type)).OnTokenRefresh();
            });
        }
    }

    /// <summary>
    /// The service Firebase calls when the token of this install is made or changed.
    /// </summary>
    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }
}

namespace Firebase.Messaging
{
    /// <summary>
    /// The service Firebase calls, on a worker thread, when a push message reaches this install.
    /// </summary>
    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    /// <summary>
    /// A push message as it reaches the device.
    /// </summary>
    public class RemoteMessage
    {
    }
}
