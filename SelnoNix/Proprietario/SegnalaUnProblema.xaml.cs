/*
 * Lets an owner submit a problem report. The constructor starts a report tagged with the owner's
 * ID, and the two text-changed handlers copy the reason and description into it as the user types.
 * The button handler then adds the signed-in user's email and a date, and uploads the report to
 * Firebase under a new key. A loading popup covers the upload and is closed on both success and
 * failure.
 */
using Firebase.Auth;
using SelnoNix.Oggetti;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Proprietario
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SegnalaUnProblema : ContentPage
    {
        /// <summary>
        /// Filled in step by step by the text handlers and sent only by Button_Clicked.
        /// </summary>
        OggettoSegnalazione SegnalazioneCorrente;
        OggettoProprietario ProprietarioCorrente;

        public SegnalaUnProblema(OggettoProprietario proprietario)
        {
            InitializeComponent();
            ProprietarioCorrente = proprietario;
            SegnalazioneCorrente = new OggettoSegnalazione();
            SegnalazioneCorrente.Segnalante = proprietario.ID;
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            // Checks the controls' own text rather than the report's fields, and both must be
            // non-empty before anything is sent.
            if (!string.IsNullOrEmpty(Motivo.Text) && !string.IsNullOrEmpty(Descrizione.Text))
            {
                await this.Navigation.PushPopupAsync(new Popup.Loading_indicator());
                try
                {
                    FirebaseAuthProvider Autenticazione = new FirebaseAuthProvider(new FirebaseConfig("YOUR_FIREBASE_API_KEY"));
                    global::Firebase.Auth.User utente = await Autenticazione.GetUserAsync(await Firebase.FunzioniFirebase.FirebaseToken);
                    SegnalazioneCorrente.Email = utente.Email;
                    SegnalazioneCorrente.Data = await Firebase.FunzioniFirebase.getData();
                    // Each submission gets a new uppercase GUID as its key, so sending twice
                    // creates two separate entries.
                    await Firebase.FunzioniFirebase.caricaOggettoFirebase("SegnalazioniProblemi/"+Guid.NewGuid().ToString().ToUpper(), SegnalazioneCorrente);
                    await this.Navigation.PopAllPopupAsync();
                    await DisplayAlert("Segnalazione Inviata Con Successo", "A breve riceverai una risposta dal team di Hangover nell'Email del tuo account.", "Ok");
                    // Leaves the page only after the user dismisses the success alert.
                    await Navigation.PopAsync();
                }
                catch (Exception ex)
                {
                    // Any failure in the upload sequence lands here, and the popup is closed
                    // before the alert is shown.
                    await this.Navigation.PopAllPopupAsync();
                    await DisplayAlert("Errore", "E' successo un errore, riprova piu' tardi", "Indietro");
                }
            }
            else
            {
                await DisplayAlert("Campi Incompleti", "Ci Sono campi che devi ancora riempire", "Indietro");
            }
        }

        private void Motivo_TextChanged(object sender, TextChangedEventArgs e)
        {
            var cellaCorrente = (Entry)sender;
            SegnalazioneCorrente.Motivo = cellaCorrente.Text;
        }

        private void Descrizione_TextChanged(object sender, TextChangedEventArgs e)
        {
            var cellaCorrente = (Editor)sender;
            SegnalazioneCorrente.Descrizione = cellaCorrente.Text;
        }
    }
}
