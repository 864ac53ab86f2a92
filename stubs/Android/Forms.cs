// Stands in for Xamarin.Forms.Platform.Android: Forms.Init (the platform services of the phone),
// the system styles, and the alerts, action sheets and prompts, which wait for the phone's answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    /// <summary>
    /// Sets up Xamarin.Forms on the phone.
    /// </summary>
    public static class Forms
    {
        static readonly object subscriber = new object();

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            if (!MainQueue.IsMainThread)
                MainQueue.Attach();
            Device.PlatformServices = new PhonePlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new PhoneResourcesProvider());
            if (!IsInitialized)
            {
                // Xamarin.Forms on Android shows a native AlertDialog for these messages, but this
                // stub only records a PendingDialog; the awaited result of the page stays open
                // until PendingDialog.Answer presses one of its buttons.
                MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, a) =>
                    PendingDialog.Show(new PendingDialog("ALERT", a.Title, a.Message, null,
                        new[] { a.Accept, a.Cancel }.Where(b => b != null).ToArray(),
                        (d, button) => a.SetResult(button == a.Accept))));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, a) =>
                    PendingDialog.Show(new PendingDialog("ACTIONS", a.Title, null, null,
                        new[] { a.Destruction }.Concat(a.Buttons ?? Enumerable.Empty<string>()).Append(a.Cancel).Where(b => b != null).ToArray(),
                        (d, button) => a.SetResult(button))));
                MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, a) =>
                    PendingDialog.Show(new PendingDialog("PROMPT", a.Title, a.Message, a.InitialValue ?? "",
                        new[] { a.Accept, a.Cancel }.Where(b => b != null).ToArray(),
                        (d, button) => a.SetResult(button == a.Accept ? d.Text : null))));
            }
            IsInitialized = true;
        }
    }

    /// <summary>
    /// An alert, action sheet or prompt on the screen, waiting for a button.
    /// </summary>
    public sealed class PendingDialog
    {
        static readonly List<PendingDialog> open = new List<PendingDialog>();
        readonly Action<PendingDialog, string> complete;

        internal PendingDialog(string kind, string title, string message, string text, IReadOnlyList<string> buttons, Action<PendingDialog, string> complete)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Text = text;
            Buttons = buttons;
            this.complete = complete;
        }

        /// <summary>
        /// The dialog on top (the latest shown), or null.
        /// </summary>
        public static PendingDialog Current
        {
            get { lock (open) return open.LastOrDefault(); }
        }

        /// <summary>ALERT, ACTIONS or PROMPT.</summary>
        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }

        /// <summary>
        /// The text typed into a prompt (null for the others).
        /// </summary>
        public string Text { get; set; }

        internal static void Show(PendingDialog dialog)
        {
            lock (open)
                open.Add(dialog);
        }

        internal static void CloseAll()
        {
            lock (open)
                open.Clear();
        }

        /// <summary>
        /// Presses a button (matched ignoring case); false when the dialog has no such button.
        /// </summary>
        public bool Answer(string button)
        {
            var match = Buttons.FirstOrDefault(b => string.Equals(b, button?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (match == null)
                return false;
            lock (open)
                open.Remove(this);
            complete(this, match);
            return true;
        }

        public override string ToString()
        {
            var text = new StringBuilder(Kind);
            if (!string.IsNullOrEmpty(Title))
                text.Append(' ').Append(Title).Append(':');
            if (!string.IsNullOrEmpty(Message))
                text.Append(' ').Append(Message);
            if (Text != null)
                text.Append(" [Entry: ").Append(Text).Append(']');
            foreach (var button in Buttons)
                text.Append(" [").Append(button).Append(']');
            return text.ToString();
        }
    }

    sealed class PhonePlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !MainQueue.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// This is always Light here, whatever the phone's setting, while Xamarin.Forms on Android
        /// reads the night mode of the device configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => MainQueue.Post(action);

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneIsolatedStorage();

        public void OpenUriAction(Uri uri)
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.OriginalString));
            intent.SetFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(_ => MainQueue.Post(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }));
        }

        public void QuitApplication() => Console.WriteLine("[quit]");

        /// <summary>
        /// Every view gets a fixed 100 x 40 here, for any constraints, while Xamarin.Forms on
        /// Android measures the view's native renderer.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
    }

    /// <summary>
    /// Animation frames every 16 ms, run on the main queue.
    /// </summary>
    sealed class PhoneTicker : Ticker
    {
        Timer timer;
        int queued;

        protected override void EnableTimer()
        {
            // This uses a thread-pool timer, not the Android frame animator that Xamarin.Forms
            // uses. While one frame is still queued, later ticks are dropped, so frames do not
            // pile up when the queue is slow.
            timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref queued, 1) == 0)
                    MainQueue.Post(() =>
                    {
                        queued = 0;
                        SendSignals();
                    });
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>
    /// A 1080 x 2220 screen at 2.75 pixels per unit.
    /// </summary>
    sealed class PhoneDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// The screen is fixed here, unlike Xamarin.Forms on Android, which takes its sizes and
        /// scale from the display metrics. Dividing 1080 x 2220 by 2.75 gives about 392.7 x 807.3
        /// units.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2220);

        public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 2220 / ScalingFactor);

        public override double ScalingFactor => 2.75;
    }

    /// <summary>
    /// The system styles of Device.Styles.
    /// </summary>
    sealed class PhoneResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            Style style(double size) => new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            return new ResourceDictionary
            {
                [Device.Styles.TitleStyleKey] = style(24),
                [Device.Styles.SubtitleStyleKey] = style(16),
                [Device.Styles.BodyStyleKey] = style(16),
                [Device.Styles.CaptionStyleKey] = style(12),
                [Device.Styles.ListItemTextStyleKey] = style(16),
                [Device.Styles.ListItemDetailTextStyleKey] = style(14)
            };
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The activity that hosts a Forms application.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>
        /// The application loaded last.
        /// </summary>
        public static Xamarin.Forms.Application LoadedApplication { get; private set; }

        /// <summary>
        /// Makes the application current; once OnCreate is done it starts (OnStart), and a push
        /// token new to this install reaches the token-refresh services.
        /// </summary>
        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init() before LoadApplication()");
            Xamarin.Forms.Application.Current = application ?? throw new ArgumentNullException(nameof(application));
            LoadedApplication = application;
            application.DescendantAdded += (s, e) =>
            {
                if (e.Element is ScrollView scrollView)
                {
                    scrollView.ScrollToRequested -= OnScrollToRequested;
                    scrollView.ScrollToRequested += OnScrollToRequested;
                }
            };
            PendingDialog.CloseAll();
            MainQueue.Post(() =>
            {
                application.SendStart();
                MainQueue.Track(Firebase.Iid.FirebaseInstanceId.NotifyIfNew());
            });
        }

        /// <summary>
        /// What the scroll view's renderer does: the scroll asked for is done at once, and finished.
        /// </summary>
        static void OnScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            var controller = (IScrollViewController)sender;
            if (e.Mode == ScrollToMode.Position)
                controller.SetScrolledPosition(e.ScrollX, e.ScrollY);
            controller.SendScrollFinished();
        }
    }
}
