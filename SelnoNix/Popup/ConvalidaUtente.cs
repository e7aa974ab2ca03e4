/*
 * Shows a popup with a user's photo, name, age and ticket type for an event. Confirming stores the
 * user as a participant under the event in Firebase. Either button then closes every popup and the
 * page below.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelnoNix.Oggetti;
using SelnoNix.Firebase;
using SelnoNix.Utility;

namespace SelnoNix.Popup
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConvalidaUtente : PopupPage
	{
		OggettoUtente UtenteCorrente;
		OggettoEvento EventoCorrente;
		/// <summary>
		/// Server time from Firebase, used as the reference date for the age shown in the popup.
		/// </summary>
		DateTime Now;

		public ConvalidaUtente(OggettoUtente Utente, OggettoEvento Evento, string tipoBiglietto)
		{
			UtenteCorrente = Utente;
			EventoCorrente = Evento;

			InitializeComponent();

			GetAnno();

			this.imgProfilo.Source = Utente.ImmagineProfilo;
			LabelNome.Text = Utente.NomeCompleto;
			DateTime nascita = DateTimeConverter.UnixTimeStampToDateTime(Utente.DataDiNascita);
			// The year difference is lowered by one if this year's birthday has not come yet. For
			// example, 24 years apart with the birthday three months ahead gives 23.
			int age = Now.Year - nascita.Year;
			if (Now < nascita.AddYears(age))
				age--;
			LabelEta.Text = age.ToString() + " anni";
			LabelTipoBiglietto.Text = tipoBiglietto;
		}

		async void GetAnno()
		{
			Now = DateTimeConverter.UnixTimeStampToDateTime(await FunzioniFirebase.getData());
		}

		async void Button_Clicked(System.Object sender, System.EventArgs e)
		{			
			// A fresh uppercase GUID keys each entry, so repeated confirmations add separate
			// records holding the user ID. A null result counts as failure.
			if(await FunzioniFirebase.caricaOggettoFirebase("Partecipanti/" + EventoCorrente.IDEvento + "/" + Guid.NewGuid().ToString().ToUpper(), UtenteCorrente.IDutente) == null){
				await this.DisplayAlert("Errore", "Si e' verificato un errore, riprovare a convalidare il biglietto", "ok");
			}

			await Navigation.PopAllPopupAsync();
			await Navigation.PopAsync();
		}

		/// <summary>
		/// Closes without recording anything.
		/// </summary>
		async void Button_Clicked_1(System.Object sender, System.EventArgs e)
		{
			await Navigation.PopAllPopupAsync();
			await Navigation.PopAsync();
		}
	}
}
