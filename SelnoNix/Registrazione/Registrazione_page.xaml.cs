/*
 * Registers a new account as either an owner (segment 0, phone number required) or a collaborator
 * (segment 1), with a mandatory profile photo. The user picks a photo in aggiungi_foto, and
 * Avanti_action validates the form through controllaRegistrazione before opening the terms popup.
 * generaCredenziali creates the Firebase account and starts uploadImmagine, which stores the photo
 * and then calls creaUtente to write the user record and replace the navigation root. Whichever of
 * new_proprietario and new_collaboratore is non-null decides the storage path and the record kind
 * at every step.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media.Abstractions;
using SelnoNix.Firebase;
using SelnoNix.Oggetti;
using SelnoNix.Utility;
using Firebase.Auth;
using SegmentedControl.FormsPlugin.Abstractions;
using Rg.Plugins.Popup.Extensions;

namespace SelnoNix.Registrazione
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Registrazione_page : ContentPage
    {
        /// <summary>
        /// Only the value 0 makes the phone number mandatory in controllaRegistrazione, while
        /// prop_collab_action treats every index except 1 as owner.
        /// </summary>
        private int chi_reg; //0 = prop, 1 = collab
        /// <summary>
        /// Stays null until a photo is picked, and controllaRegistrazione refuses to continue while
        /// it is null.
        /// </summary>
        private MediaFile profile_img;
        /// <summary>
        /// Opened once per chosen photo and read later by uploadImmagine as the upload source.
        /// </summary>
        private Stream profile_img_filestream;

        /// <summary>
        /// Set by generaCredenziali; its user LocalId names both the storage folder and the
        /// database record.
        /// </summary>
        private FirebaseAuthLink sessione;

        /// <summary>
        /// Created up front because chi_reg starts at 0, which is the owner segment.
        /// </summary>
        private OggettoProprietario new_proprietario = new OggettoProprietario();
        /// <summary>
        /// Stays null until the collaborator segment is chosen.
        /// </summary>
        private OggettoCollaboratore new_collaboratore;

        public Registrazione_page()
        {
            InitializeComponent();
            inizializzaInterfaccia();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void inizializzaInterfaccia()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                stack_btn.HeightRequest = 40;
            }

        }

        private void prop_collab_action(object sender, SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs e)
        {
            // Assumes the event comes from the SegmentedControl, since the cast throws for any
            // other sender.
            var seg = (SegmentedControl.FormsPlugin.Abstractions.SegmentedControl)sender;
            chi_reg = seg.SelectedSegment;

            // Each switch allocates a fresh object for the chosen kind and nulls the other, so
            // exactly one of the two stays non-null.
            if (chi_reg == 1)
            {
                cellulare_field.Text = "";
                cellulare_field.IsEnabled = false;
                cellulare_field.IsVisible = false;
                new_collaboratore = new OggettoCollaboratore();
                new_proprietario = null;
            }
            else
            {
                cellulare_field.IsEnabled = true;
                cellulare_field.IsVisible = true;
                new_proprietario = new OggettoProprietario();
                new_collaboratore = null;
            }
            // Every switch wipes all typed fields, so data entered for one kind is not carried
            // over to the other.
            pulisciCampi();

        }


        private void indietro_clicked(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        // Effettua i controlli e se ok mostra pagina condizioni
        private void Avanti_action(object sender, EventArgs e)
        {
            if (controllaRegistrazione())
            {
                // The popup gets this page plus the email and password as typed at this moment.
                Navigation.PushPopupAsync(new TerminiCondizioni(this, email_field.Text, password_field.Text));
            }
            else
            {
                try
                {
                    // Closes whatever popup is on top, and any exception the pop throws is
                    // ignored.
                    Navigation.PopPopupAsync();
                }
                catch (Exception) { }
            }
        }


        private async void aggiungi_foto(object sender, EventArgs e)
        {
            // Cancelling returns a value matching neither option, so profile_img keeps any earlier
            // photo, and that photo's stream is reopened below.
            string action = await DisplayActionSheet("Aggiungi un Immagine: Seleziona una fonte.", "Indietro", null, "Camera", "Libreria");

            if (action == "Camera")
            {
                profile_img = await Funzioni.apriFotocamera("img_profilo");
            }
            if (action == "Libreria")
            {
                profile_img = await Funzioni.apriGalleria();
            }

            if (profile_img != null)
            {
                // Serves as a readability check; the preview at the end of this method is built by
                // a second call.
                if (Funzioni.immagineDaStream(profile_img) != null)
                {
                    try
                    {
                        // The stream is kept open for the later upload in uploadImmagine; the one
                        // of an earlier photo is closed.
                        profile_img_filestream?.Dispose();
                        profile_img_filestream = profile_img.GetStream();
                    }
                    catch (Exception)
                    {
                        await Application.Current.MainPage.DisplayAlert("Errore File", "C'e' un problema con la foto che stai provando a caricare. Riprova con un altra foto.", "OK");
                        // Without its stream the photo is not kept, so a new one must be picked.
                        profile_img = null;
                        return;
                    }
                    anteprima_img.Source = Funzioni.immagineDaStream(profile_img).Source;
                }
            }
        }


        private bool controllaRegistrazione()
        {
            // Every check runs without stopping early, so all bad fields are marked in one pass
            // and any single failure leaves ok false.
            bool ok = true;

            if (profile_img == null)
            {
                Application.Current.MainPage.DisplayAlert("Attenzione", "Devi impostare un immagine!.", "Ok");
                ok = false;
            }

            if (String.IsNullOrWhiteSpace(name_field.Text))
            {
                name_field.PlaceholderColor = Color.Red;
                ok = false;
            }
            if (String.IsNullOrWhiteSpace(cognome_field.Text))
            {
                cognome_field.PlaceholderColor = Color.Red;
                ok = false;
            }
            // Only blank input and a missing '@' are rejected here, so "a@" passes and is left for
            // Firebase to refuse with InvalidEmailAddress.
            if (String.IsNullOrWhiteSpace(email_field.Text) || !email_field.Text.Contains("@"))
            {
                email_field.PlaceholderColor = Color.Red;
                ok = false;
            }
            if (String.IsNullOrWhiteSpace(password_field.Text))
            {
                password_field.PlaceholderColor = Color.Red;
                ok = false;
            }
            // Two empty fields compare equal and pass this check, but they still fail the
            // blank-password checks around it.
            if (!String.Equals(password_field.Text, ripeti_password_field.Text))
            {
                Application.Current.MainPage.DisplayAlert("Attenzione", "Le password non coincidono!.", "Ok");
                ok = false;
            }
            if (String.IsNullOrWhiteSpace(ripeti_password_field.Text))
            {
                // This field has its text coloured rather than its placeholder.
                ripeti_password_field.TextColor = Color.Red;
                ok = false;
            }
            // Checked only for owners, and IsNullOrEmpty lets a number made only of spaces
            // through.
            if (chi_reg == 0 && String.IsNullOrEmpty(cellulare_field.Text))
            {
                cellulare_field.PlaceholderColor = Color.Red;
                ok = false;
            }

            return ok;

        }

        private void pulisciCampi()
        {
            // Only text is reset; red placeholder colours and the chosen photo remain.
            name_field.Text = "";
            cognome_field.Text = "";
            email_field.Text = "";
            password_field.Text = "";
            ripeti_password_field.Text = "";
            cellulare_field.Text = "";
        }


        // Viene chiamata dopo la pagina delle Condizioni
        public async void generaCredenziali(string email, string password)
        {
            try
            {
                FirebaseAuthProvider authprovider = new FirebaseAuthProvider(new FirebaseConfig("YOUR_FIREBASE_WEB_API_KEY"));

                // Creates the account, and a rejection surfaces as FirebaseAuthException, handled
                // below.
                sessione = await authprovider.CreateUserWithEmailAndPasswordAsync(email, password);

                // The token is wrapped in an already completed task, so uploadImmagine can read
                // .Result without blocking.
                FunzioniFirebase.FirebaseToken = System.Threading.Tasks.Task.FromResult(sessione.FirebaseToken);

                // The call is async void and not awaited, so this method returns once the upload
                // starts, and exceptions after its first await do not reach these catch blocks.
                uploadImmagine(sessione.User.LocalId);

            }
            catch (FirebaseAuthException e)
            {
                // UnknownEmailAddress and EmailExists show the same "already in use" message.
                switch (e.Reason)
                {
                    case AuthErrorReason.InvalidEmailAddress:
                        await Application.Current.MainPage.DisplayAlert("Indirizzo Email non valido", "Devi inserire un indirizzo mail valido", "Ok");
                        break;
                    case AuthErrorReason.WrongPassword:
                        await Application.Current.MainPage.DisplayAlert("Errore di Credenziali", "Le credenziali di registrazione non sono valide.", "Ok");
                        break;
                    case AuthErrorReason.UnknownEmailAddress:
                        await Application.Current.MainPage.DisplayAlert("Errore di Credenziali", "L'email che stai provando ad usare è già associata ad un altro account.", "Ok");
                        break;
                    case AuthErrorReason.UserDisabled:
                        await Application.Current.MainPage.DisplayAlert("Errore di Credenziali", "Si è verificato un errore.", "Ok");
                        break;
                    case AuthErrorReason.OperationNotAllowed:
                        await Application.Current.MainPage.DisplayAlert("Errore di Credenziali", "Si è verificato un errore.", "Ok");
                        break;
                    case AuthErrorReason.EmailExists:
                        await Application.Current.MainPage.DisplayAlert("Errore di Credenziali", "L'email che stai provando ad usare è già associata ad un altro account.", "Ok");
                        break;
                    case AuthErrorReason.WeakPassword:
                        await Application.Current.MainPage.DisplayAlert("Password Debole", "Devi inserire una password più lunga!", "Ok");
                        break;
                    default:
                        await Application.Current.MainPage.DisplayAlert("Errore", "Riprova piu' tardi", "Ok");
                        break;
                }

                // Closing every popup returns the user to the form with the fields still filled.
                await Navigation.PopAllPopupAsync();
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Errore", "Riprova piu' tardi", "Ok");
                await Navigation.PopAllPopupAsync();
            }
        }


        // effettua upload della foto del prop. Se riesce esegue il metodo creaUtente().
        private async void uploadImmagine(string IDUtente)
        {
            // The record kind chosen on the segmented control picks the folder, for example
            // Proprietari/<uid>/ImmagineProfilo/ImmagineProfilo for an owner.
            string percorso = "";
            if (new_proprietario != null)
            {
                percorso = "Proprietari/" + IDUtente + "/ImmagineProfilo/ImmagineProfilo";
            }
            else
            {
                percorso = "Collaboratori/" + IDUtente + "/ImmagineProfilo/ImmagineProfilo";
            }

            // A null URL is taken to mean the upload failed.
            string URLimmagineprofilo = await FunzioniFirebase.caricaImmagine(percorso, profile_img_filestream);

            if (URLimmagineprofilo != null)
            {
                creaUtente(URLimmagineprofilo);
            }
            else
            {
                // The just-created auth account is deleted with the stored token, so the same
                // email can be used again on retry.
                await FunzioniFirebase.cancellaCredenziali(FunzioniFirebase.FirebaseToken.Result);
                await Navigation.PopPopupAsync();
                await Application.Current.MainPage.DisplayAlert("Errore", "Si è verificato un errore con la tua registrazione, riprova più tardi.", "Ok");
            }
        }

        private async void creaUtente(String url_img)
        {
            object ris;

            if (new_proprietario != null)
            {
                new_proprietario.Nome = name_field.Text;
                new_proprietario.Cognome = cognome_field.Text;
                new_proprietario.ImmagineProfilo = url_img;
                new_proprietario.cellulare = cellulare_field.Text;
                // The record ID is the auth user id, matching the storage folder used for the
                // photo.
                new_proprietario.ID = sessione.User.LocalId;

                String percorso_prop = "Proprietari/" + new_proprietario.ID;
                // The returned object replaces the local one, and "as" yields null if it is of
                // another type, which counts as failure below.
                ris = await FunzioniFirebase.caricaOggettoFirebase(percorso_prop, new_proprietario);
                new_proprietario = ris as OggettoProprietario;
            }
            else
            {
                new_collaboratore.Nome = name_field.Text;
                new_collaboratore.Cognome = cognome_field.Text;
                new_collaboratore.ImmagineProfilo = url_img;
                new_collaboratore.ID = sessione.User.LocalId;

                string percorso_collab = "Collaboratori/" + new_collaboratore.ID;
                ris = await FunzioniFirebase.caricaOggettoFirebase(percorso_collab, new_collaboratore);
                new_collaboratore = ris as OggettoCollaboratore;
            }

            // Only one branch ran and the other field was already null, so a non-null value here
            // means the database write succeeded.
            if (new_proprietario != null || new_collaboratore != null)
            {
                // Stored data is cleared before the new credentials and current user are saved.
                Funzioni.pulisciMemoria();
                Funzioni.SalvaCredenziali(email_field.Text, password_field.Text);

                if (new_proprietario != null)
                {
                    Funzioni.salvaOggettoMemoria(Funzioni.PROPRIETARIO_CORRENTE, new_proprietario);

                    await Navigation.PopPopupAsync();
                    // The main page goes beneath the current root, and PopToRootAsync then leaves
                    // it as the only page; for example, [Login, Registrazione] becomes [Menu,
                    // Login, Registrazione] and then [Menu].
                    Navigation.InsertPageBefore(new Proprietario.Menu.MasterDetailMenu(new_proprietario), Navigation.NavigationStack[0]);
                }


                if (new_collaboratore != null)
                {
                    Funzioni.salvaOggettoMemoria(Funzioni.COLLABORATORE_CORRENTE, new_collaboratore);
                    await Navigation.PopPopupAsync();
                    Navigation.InsertPageBefore(new Collaboratore.Main_page_collaboratore(new_collaboratore), Navigation.NavigationStack[0]);
                }

                await Navigation.PopToRootAsync();

            }
            else
            {
                // The auth account and uploaded photo stay in place; only the popup is closed and
                // an error is shown.
                await Navigation.PopPopupAsync();
                await Application.Current.MainPage.DisplayAlert("Errore", "Si è verificato un errore con la registrazione.", "Ok");
            }
        }


    }
}
