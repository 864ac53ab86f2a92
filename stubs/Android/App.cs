// Stands in for Android.App of Mono.Android: the manifest attributes, Activity, Service and Application.Context.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    /// <summary>
    /// Marks an activity for the manifest; the phone launches the one with MainLauncher.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    /// <summary>
    /// Marks a service for the manifest.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    /// <summary>
    /// The intent actions a service or activity answers to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    /// <summary>
    /// An activity: the system creates it and calls OnCreate.
    /// </summary>
    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// What the system does to start the activity (Android's hidden performCreate).
        /// </summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }
    }

    /// <summary>
    /// A background service.
    /// </summary>
    public class Service : Context
    {
    }

    /// <summary>
    /// The application; Context is the application context.
    /// </summary>
    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }
}
