/*
 * Registered with the Xamarin.Forms dependency service so shared code can close the app by calling
 * FinishAffinity on the current activity.
 */
using SelnoNix;
using SelnoNix.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(ChiudiApplicazione))]

namespace SelnoNix.Droid
{
    public class ChiudiApplicazione : SelnoNix.Utility.ExitApp
    {
        public void ExitApp()
        {
            ((Android.App.Activity)Forms.Context).FinishAffinity();
        }
    }
}
