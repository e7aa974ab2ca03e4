/*
 * Application object that sets up Firebase push notifications at process start and registers
 * itself for activity lifecycle callbacks. Those callbacks keep the current-activity plugin
 * pointed at the most recently created, started or resumed activity.
 */
using System;
using Android.App;
using Android.Util;
using Android.Runtime;
using Android.Content;
using Xamarin.Forms.Internals;
using Android.OS;
using Plugin.FirebasePushNotification;
using Plugin.FirebasePushNotification.Abstractions;

namespace SelnoNix.Droid
{
    [Application]
    public class MainApplication : Android.App.Application, Android.App.Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Xamarin.Android needs this handle constructor to create the managed Application from its
        /// Java peer.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Registration happens before any activity starts, so the callbacks below see every
            // activity.
            RegisterActivityLifecycleCallbacks(this);

            //Create Notification Channel on Application start
            FirebasePushNotificationManager.Initialize(this, false, true, true);

            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
            };

            // Notification channels exist only from Android 8.0 (API 26), so the default channel
            // id and name are set only there.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                FirebasePushNotificationManager.DefaultNotificationChannelId = "DefaultChannel";
                FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
            }
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            // Undoes the registration made in OnCreate.
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            // The same assignment on create, start and resume keeps the plugin's activity current
            // after the user switches to another activity or returns to the app.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }

    }
}
