/*
 * Launch activity that swaps the splash theme for the main one, initialises Xamarin.Forms and its
 * plugins, passes any push-notification intent to the Firebase plugin, then loads the shared App.
 * Permission results are relayed to two plugins.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using SelnoNix.Droid;
using SegmentedControl.FormsPlugin.Android;

namespace SelnoNix.Droid
{
    [Activity(Label = "Hangover B.", Icon = "@drawable/Icon_App", Theme = "@style/splashscreen", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Locked)]

    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;

            // Replaces the splashscreen theme from the Activity attribute before base.OnCreate, so
            // the splash shows only while the app launches.
            SetTheme(Resource.Style.MainTheme);

            base.OnCreate(bundle);
            // Forms.Init has to run before the renderer and plugin initialisers below and before
            // LoadApplication.
            global::Xamarin.Forms.Forms.Init(this, bundle);

            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            SegmentedControlRenderer.Init();
            FFImageLoading.Forms.Droid.CachedImageRenderer.Init(false);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = this;
            Xamarin.FormsMaps.Init(this, bundle);

            Plugin.FirebasePushNotification.FirebasePushNotificationManager.ProcessIntent(this, Intent, true);

            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Each result goes to both plugins, because either of them may have made the request.
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
