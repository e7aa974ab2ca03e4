// Stand-in for Rg.Plugins.Popup (PopupPage): a ContentPage shown over the current page.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        public ScaleAnimation Animation { get; set; }

        // The device's back closes the popup: it is not a modal page of the application.
        protected override bool OnBackButtonPressed() => false;
    }
}
