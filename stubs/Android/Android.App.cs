// Stand-in for Android.App (Application, Activity, ActivityAttribute, ApplicationAttribute): the app process and its
// screen, with the lifecycle the head overrides. Launch<T> does what Android's ActivityThread does when the user opens the app.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Application : Context
    {
        internal static Application Current;

        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
            Current = this;
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            callbacks.Add(callback);
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            callbacks.Remove(callback);
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in callbacks.ToArray())
            {
                call(callback);
            }
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Activity : Context
    {
        public Intent Intent { get; set; } = new Intent();

        public int ThemeResource { get; private set; }

        // Set by Finish/FinishAffinity; the device console ends when its activity is finishing.
        public bool IsFinishing { get; private set; }

        // What Android does when the user opens the app: create the activity, then create, start and resume it.
        public static T Launch<T>(Bundle savedInstanceState = null) where T : Activity, new()
        {
            var activity = new T();
            activity.OnCreate(savedInstanceState);
            Application.Current?.Dispatch(c => c.OnActivityStarted(activity));
            Application.Current?.Dispatch(c => c.OnActivityResumed(activity));
            return activity;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            Application.Current?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }

        public void SetTheme(int resid)
        {
            ThemeResource = resid;
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Content.PM.Permission[] grantResults)
        {
        }

        public void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            Application.Current?.Dispatch(c => c.OnActivityPaused(this));
            Application.Current?.Dispatch(c => c.OnActivityStopped(this));
            Application.Current?.Dispatch(c => c.OnActivityDestroyed(this));
        }

        // Closes this activity and the ones below it in its task: here the app has one.
        public void FinishAffinity()
        {
            Finish();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }
}
