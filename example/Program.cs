// The start: what Android does when the user opens the app (create the application and call its OnCreate, then
// launch the main activity, whose OnCreate calls Forms.Init and LoadApplication), then the device's screen is this
// console on standard input.
using System;
using Android.App;
using Android.Runtime;
using SelnoNix.Droid;
using Xamarin.Forms.Platform.Android;

namespace SelnoNix.Example
{
    public static class Program
    {
        public static void Main()
        {
            var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();
            Activity.Launch<MainActivity>();
            DeviceScreen.Run(Console.In, Console.Out);
        }
    }
}
