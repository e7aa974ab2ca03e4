/*
 * Popup page for a loading indicator; its constructor only loads its compiled XAML layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Loading_indicator : PopupPage
    {
        public Loading_indicator()
        {
            InitializeComponent ();
        }
    }
}
