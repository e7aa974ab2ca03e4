/*
 * Signs a user in with Firebase email and password, then sends them to the owner area or the
 * collaborator area. Each time the page appears, the saved credentials are loaded into the fields,
 * and on the first appearance in the process a login starts on its own if both are filled.
 * TryLogin shows a loading popup, signs in and publishes the token through FunzioniFirebase. It
 * then passes the user id to identificaUtenteAsync, which looks it up first as an owner and then
 * as a collaborator. A matching role replaces the navigation root with that role's page; otherwise
 * an alert explains that the user lacks permission.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelnoNix.Oggetti;
using SelnoNix.Utility;
using SelnoNix.Firebase;
using Rg.Plugins.Popup.Extensions;
using Firebase.Auth;

namespace SelnoNix.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Session from the last successful sign-in; its token and user LocalId are used for the
        /// role lookup.
        /// </summary>
        FirebaseAuthLink sessione;
        
        /// <summary>
        /// Static, so every MainPage instance shares it: the automatic login runs at most once per
        /// process, and later appearances only refill the fields.
        /// </summary>
        private static bool prima_volta = true;
		
		public MainPage()
        {
            InitializeComponent();

            // Runs after InitializeComponent because it sets properties on controls that the XAML
            // creates.
            InizializzaInterfaccia();

            NavigationPage.SetHasNavigationBar(this, false);
        }

		protected override async void OnAppearing(){
			base.OnAppearing();

			// Index 0 of the saved credentials is the email and index 1 the password; both are
			// reloaded on every appearance.
			email_field.Text = Funzioni.CaricaCredenziali()[0];
			password_field.Text = Funzioni.CaricaCredenziali()[1];

			if (prima_volta) {	
				prima_volta = false;
				// Auto-login needs both fields filled; if either is empty, the user must press the
				// login button.
				if (!String.IsNullOrEmpty(password_field.Text) && !String.IsNullOrEmpty(email_field.Text)) {
					await TryLogin();
				}			
			}
		}

        private async void login_action(object sender, EventArgs e)
        {
            await TryLogin();                        
        }

        private void new_account_action(object sender, EventArgs e)
        {
            Registrazione.Registrazione_page pagina = new Registrazione.Registrazione_page();
            // The registration page is pushed onto the stack, so going back returns to this login
            // page.
            Navigation.PushAsync(pagina);
        }

        private void forgott_paswd_action(object sender, EventArgs e)
        {
            // The current email text is passed in, so the recovery popup starts from what the user
            // has typed.
            Popup.Recupera_password pagina = new Popup.Recupera_password(email_field.Text);
            Navigation.PushPopupAsync(pagina);
        }

        /// <summary>
        /// Returns true when sign-in and role lookup finish without throwing, and false once any
        /// exception has been reported; the callers on this page ignore the result.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> TryLogin()
        {
            try
            {
                // The loading popup stays up for the whole attempt. The error branch removes it
                // after the alert, identificaUtenteAsync removes it on its collaborator and
                // no-role paths, and the owner's EventView closes it when it is built.
                await Navigation.PushPopupAsync(new Popup.Loading_indicator());            

                var authProvider = new FirebaseAuthProvider(new FirebaseConfig("YOUR_FIREBASE_API_KEY"));

                sessione = await authProvider.SignInWithEmailAndPasswordAsync(email_field.Text, password_field.Text);

                // The token is stored as an already completed task, so code that awaits
                // FunzioniFirebase.FirebaseToken gets it at once.
                FunzioniFirebase.FirebaseToken =
                    System.Threading.Tasks.Task.FromResult(sessione.FirebaseToken);

                Memoria.isLoginNewAccount(email_field.Text, password_field.Text);

                // The Firebase LocalId is passed as the id for both the owner and the collaborator
                // lookups.
                await identificaUtenteAsync(sessione.User.LocalId,
                    System.Threading.Tasks.Task.FromResult(sessione.FirebaseToken));

                return true;
            }
            catch (Exception ex)
            {
                // Firebase authentication failures get an alert for their reason, any other
                // exception a general one; the popup is dismissed in both cases.
                if(ex is FirebaseAuthException)
                {
                    FirebaseAuthException error = ex as FirebaseAuthException;

                    // Each reason maps to its own alert; every case except UnknownEmailAddress and
                    // the default also writes a short message under the form.
                    switch (error.Reason)
                    {
                        case AuthErrorReason.InvalidEmailAddress:
                            {                               
                                await Application.Current.MainPage.DisplayAlert("Indirizzo Email non valido",
                                    "Inserisci un indirizzo mail valido", "Ok");

                                error_label.Text = "Email non valida";

                                break;
                            }

                        case AuthErrorReason.EmailNotFound:
                            {
                                
                                await Application.Current.MainPage.DisplayAlert("Errore di Credenziali", "Non esiste un account associato a queste credenziali. Prova a registrarti!", "Ok");
                                error_label.Text = "Utente non trovato";

                                break;
                            }

                        case AuthErrorReason.UnknownEmailAddress:
                            {
                                await Application.Current.MainPage.DisplayAlert("Errore di Credenziali", "Non esiste un account associato a queste credenziali. Prova a registrarti!", "Ok");

                                break;
                            }

                        case AuthErrorReason.MissingEmail:
                            {
                                await Application.Current.MainPage.DisplayAlert("Errore di Credenziali", "Inserisci un indirizzo mail", "Ok");
                                error_label.Text = "Email non valida";
                                break;
                            }

                        case AuthErrorReason.MissingPassword:
                            {                                
                                await Application.Current.MainPage.DisplayAlert("Errore di Credenziali", "Inserisci una Password!", "Ok");

                                error_label.Text = "Password non valida";

                                break;
                            }

                        case AuthErrorReason.WrongPassword:
                            {
                                await Application.Current.MainPage.DisplayAlert("Errore di Credenziali", "La password sembra essere errata,se non la ricordi puoi reimpostarla.", "Ok");
                                error_label.Text = "Password errata";

                                break;
                            }

                        default:
                            {                                
                                await Application.Current.MainPage.DisplayAlert("Errore", "Riprova più tardi", "Ok");

                                break;
                            }
                    }
                }
                else
                    await Application.Current.MainPage.DisplayAlert("Errore", "Riprova più tardi", "Ok");

                await Navigation.PopPopupAsync();

                return false;
            }                          
        }

        /// <summary>
        /// Owners take precedence: an id found as an owner never reaches the collaborator lookup.
        /// Credentials are saved only when a role is found, so a successful sign-in with no role
        /// leaves the stored credentials unchanged.
        /// </summary>
        private async System.Threading.Tasks.Task identificaUtenteAsync(string ID,
            System.Threading.Tasks.Task<string> Token)
        {
            OggettoProprietario proprietario = await FunzioniFirebase.GetProprietario(ID);

            if (proprietario != null)
            {
                Funzioni.SalvaCredenziali(email_field.Text, password_field.Text);

				Funzioni.salvaOggettoMemoria(Funzioni.PROPRIETARIO_CORRENTE, proprietario);

				// Inserting the role page beneath the current root and then popping to root leaves
				// it as the only page, so back navigation cannot return to the login screen.
				Navigation.InsertPageBefore(new Proprietario.Menu.MasterDetailMenu(proprietario), Navigation.NavigationStack[0]);

				await Navigation.PopToRootAsync();

                return;
            }

            OggettoCollaboratore collab = await FunzioniFirebase.GetCollaboratore(ID);

            if (collab != null)
            {
                Funzioni.SalvaCredenziali(email_field.Text, password_field.Text);

				Funzioni.salvaOggettoMemoria(Funzioni.COLLABORATORE_CORRENTE, collab);

                // Unlike the owner path, this path closes the loading popup itself before
                // navigating.
                await Navigation.PopPopupAsync();

				Navigation.InsertPageBefore(new Collaboratore.Main_page_collaboratore(collab), Navigation.NavigationStack[0]);

				await Navigation.PopToRootAsync();

                return;
            }

            // Reached when the id matches neither role; the user stays on the login page even
            // though the Firebase credentials were valid.
            await Navigation.PopPopupAsync();

            await Application.Current.MainPage.DisplayAlert(
                "Attenzione", "Non hai i permessi necessari per accedere , utilizza 'Hangover'.",
                "Ok");
        }

        private void InizializzaInterfaccia()
        {
            error_label.Text = "";

            // Only Android gets these explicit sizes; other platforms keep the values declared in
            // XAML.
            if (Device.RuntimePlatform == Device.Android)
            {
                email_field.HeightRequest = 40;
                password_field.HeightRequest = 40;
                btn_login.HeightRequest = 40;
                new_account.HeightRequest = 40;
                forgotten_password.HeightRequest = 45;

                btn_login.Font = Font.SystemFontOfSize(15, FontAttributes.Bold);
                new_account.Font = Font.SystemFontOfSize(15, FontAttributes.Bold);

                login_view.HeightRequest = 210;

				error_label.FontSize = 15;
            }
        }
    }
}
