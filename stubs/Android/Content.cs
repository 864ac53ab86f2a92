// Stands in for Android.Content, Android.Content.PM, Android.Net, Android.OS and Android.Runtime of Mono.Android.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    /// <summary>
    /// A context; StartActivity records the intent (there is no other app to open) and prints it.
    /// </summary>
    public class Context
    {
        static readonly List<Intent> started = new List<Intent>();

        /// <summary>
        /// The intents started so far, oldest first (a copy).
        /// </summary>
        public static IReadOnlyList<Intent> StartedIntents
        {
            get { lock (started) return started.ToArray(); }
        }

        public virtual void StartActivity(Intent intent)
        {
            if ((intent.Flags & ActivityFlags.NewTask) == 0 && !(this is Android.App.Activity))
                throw new InvalidOperationException("Calling startActivity() from outside of an Activity context requires the FLAG_ACTIVITY_NEW_TASK flag.");
            lock (started)
                started.Add(intent);
            Console.WriteLine($"[intent] {intent}");
        }
    }

    /// <summary>
    /// An intent: an action and its data.
    /// </summary>
    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public override string ToString() => $"{Action} {Data}";
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        ClearWhenTaskReset = 0x80000
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}

namespace Android.Net
{
    /// <summary>
    /// A URI kept as the text it was parsed from.
    /// </summary>
    public class Uri
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        public static string Encode(string s) => System.Uri.EscapeDataString(s);

        /// <summary>
        /// What the app that takes the intent reads, a dialer's number: the decoded text after the
        /// scheme, up to a '#' that starts the fragment.
        /// </summary>
        public string SchemeSpecificPart => System.Uri.UnescapeDataString(text.Substring(text.IndexOf(':') + 1).Split('#')[0]);

        public override string ToString() => text;
    }
}

namespace Android.OS
{
    /// <summary>
    /// Saved instance state; a fresh start passes null.
    /// </summary>
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Resource ids need no fixing up here.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
