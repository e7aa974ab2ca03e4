/*
 * Popup page that asks for an email address and requests a Firebase Authentication password reset
 * for it. The constructor applies Android-only layout changes and then fills the field with the
 * email it is given. The reset handler checks the text before calling the async sender. On success
 * the sender shows a confirmation and closes the popup; on failure it maps Firebase error reasons
 * to alerts and leaves the popup open. Alerts are shown on the application's main page, not on the
 * popup itself.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Firebase.Auth;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace SelnoNix.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Recupera_password : PopupPage
    {
        public Recupera_password(string email)
        {
            InitializeComponent ();
            // Layout tweaks run before the field is filled, and they change only fonts and
            // heights.
            completaInterfaccia ();
            email_field.Text = email;
        }

        async void Indietro(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        async void reset_password(object sender,EventArgs e)
        {
            // The check is minimal: "a@" passes here, and Firebase may then reply with
            // InvalidEmailAddress.
            if (!String.IsNullOrEmpty(email_field.Text) && email_field.Text.Contains("@"))
            {
                await inviaPasswordResetAsync(email_field.Text);
            }
            else
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Errore", "Inserisci una mail valida.", "Ok");
            }
        }
        async Task inviaPasswordResetAsync(String email)
        {
            try
            {
                var authprovider = new FirebaseAuthProvider(new FirebaseConfig("YOUR_FIREBASE_API_KEY"));
                await authprovider.SendPasswordResetEmailAsync (email);
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Operazione Completata", "E' stata inviata una mail a: "+email, "Ok");
                // The popup closes only after the user dismisses the confirmation, because the
                // DisplayAlert task completes on dismissal.
                await Navigation.PopPopupAsync ();
            }
            catch (Exception exc)
            {
                // Exceptions that are not FirebaseAuthException give a null reason, match no case,
                // and fall through to the generic retry alert.
                switch ((exc as FirebaseAuthException)?.Reason)
                {
                    case AuthErrorReason.InvalidEmailAddress:
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Indirizzo Email non valido", "Inserisci un indirizzo mail valido", "Ok");
                        return;
                    case AuthErrorReason.UnknownEmailAddress:
                    // WrongPassword shows the same "no account" message as an unknown address.
                    case AuthErrorReason.WrongPassword:
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Errore di Credenziali", "Non esiste un account associato a queste credenziali. Prova a registrarti!", "Ok");
                        return;
                }
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Errore", "Riprova più tardi", "Ok");
            }
        }

        void completaInterfaccia()
        {
            if (Device.RuntimePlatform == Device.Android) {
                btn_indietro.Font = Font.SystemFontOfSize (15, FontAttributes.Bold);
                btn_send.Font = Font.SystemFontOfSize (15);
                email_field.HeightRequest = 40;
                btn_send.HeightRequest = 40;
                btn_indietro.HeightRequest = 40;
            }
        }
    }
}
