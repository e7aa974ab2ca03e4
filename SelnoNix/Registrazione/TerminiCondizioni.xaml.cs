using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace SelnoNix.Registrazione
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TerminiCondizioni : Rg.Plugins.Popup.Pages.PopupPage
    {
        Registrazione_page registrazione;
        string email, password;
        
        /// <summary>
        /// Email and Password are held unchanged until the Accetta button is tapped.
        /// </summary>
        public TerminiCondizioni(Registrazione_page registrazione, string Email, string Password)
        {
            InitializeComponent();
            settaIos();
            this.registrazione = registrazione;
            email = Email;
            password = Password;
        }

        /// <summary>
        /// The page is popped and the loading indicator is pushed before account creation, whose paths close it;
        /// the pop is not awaited, so its animation may still run while credentials are generated.
        /// </summary>
        void TerminiAccettati(object sender, EventArgs e)
        {
            Navigation.PopPopupAsync(true);

            Navigation.PushPopupAsync(new Popup.Loading_indicator(), true);

            registrazione.generaCredenziali(email, password);


        }
        void Indietro(object sender, EventArgs e)
        {
            Navigation.PopPopupAsync(true);
        }
        void settaIos()
        {
            // Compensates on iOS for the XAML's negative bottom margins: buttons get 30 height
            // with 10 spacing, and StackBottoni loses its bottom gap.
            if(Device.RuntimePlatform == Device.iOS)
            {
                btn_indietro.Margin = new Thickness(0, 10, 0, 10);
                btn_accetta.Margin = new Thickness(0, 10, 0, 10);
                btn_indietro.HeightRequest = 30;
                btn_accetta.HeightRequest = 30;
                StackBottoni.Margin = new Thickness(0, 0, 0, 0);
            }
        }
    }
}
