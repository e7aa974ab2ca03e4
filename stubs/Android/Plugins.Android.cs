// Stand-in for the Android parts of the plug-ins the head starts: ZXing.Net.Mobile (Platform.Init,
// PermissionsHandler), SegmentedControl (SegmentedControlRenderer.Init), FFImageLoading (CachedImageRenderer.Init),
// Plugin.CurrentActivity (CrossCurrentActivity), Xamarin.FormsMaps (Init), Plugin.FirebasePushNotification
// (FirebasePushNotificationManager) and Plugin.Permissions (PermissionsImplementation). Their views need no native
// renderer on this screen, permissions are granted, and the push registration is the token the
// Plugin.FirebasePushNotification stand-in keeps.
using Android.App;
using Android.Content;
using Android.OS;

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}

namespace SegmentedControl.FormsPlugin.Android
{
    public class SegmentedControlRenderer
    {
        public static void Init()
        {
        }
    }
}

namespace FFImageLoading.Forms.Droid
{
    public class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        class CurrentActivityImplementation : ICurrentActivity
        {
            public Activity Activity { get; set; }
        }
    }
}

namespace Xamarin
{
    public static class FormsMaps
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }
    }
}

namespace Plugin.FirebasePushNotification
{
    public static class FirebasePushNotificationManager
    {
        public static bool IsInitialized { get; private set; }

        public static string DefaultNotificationChannelId { get; set; }

        public static string DefaultNotificationChannelName { get; set; }

        // Registers the device for push: the token is made now (once per data folder) if it does not exist yet.
        public static void Initialize(Context context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            IsInitialized = true;
            if (autoRegistration)
            {
                _ = CrossFirebasePushNotification.Current.Token;
            }
        }

        // No notification launched this activity: there is nothing in the intent to hand on.
        public static void ProcessIntent(Activity activity, Intent intent, bool enableDelayedResponse = true)
        {
        }
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
