/*
 * Shows a proprietor's events as receipts. It loads cached locales and events first, then always
 * refetches both from Firebase and caches them again. Each event gets its locale's name, colours
 * and font, and the list is sorted and then reversed. The segmented control picks which events
 * appear: unpaid events that ended before the server date, or paid ones. Tapping an event opens a
 * Ricevuta page for that event and its locale.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SelnoNix.Oggetti;
using SelnoNix.Utility;

using SegmentedControl.FormsPlugin.Abstractions;

using SelnoNix.Firebase;

namespace SelnoNix.Ricevuta
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListaRicevuta : ContentPage
	{
		OggettoProprietario Proprietario;

		List<OggettoLocale> listaLocali = new List<OggettoLocale>();
		List<OggettoEvento> listaEventi = new List<OggettoEvento>();

		/// <summary>
		/// Set by dataAdesso without being awaited, so until getData returns it is 0 and the unpaid
		/// filter compares FineEvento against 0.
		/// </summary>
		double data_corrente;

		protected override void OnAppearing()
		{
			base.OnAppearing();

			leggiEventiMemoria();
		}

		public ListaRicevuta(OggettoProprietario proprietario)
		{
			InitializeComponent();

			dataAdesso();

			listaParametri.ItemTemplate = new DataTemplate(typeof(SelnoNix.Proprietario.celle.cella_Evento));

			this.Proprietario = proprietario;

			if (Device.RuntimePlatform == Device.iOS)
			{
				SegmentControl.HeightRequest = 40;
			}
		}

		/// <summary>
		/// Cached events are used only when cached locales also exist; with no cached locales
		/// nothing is shown until Firebase answers.
		/// </summary>
		private void leggiEventiMemoria()
		{
			if (Funzioni.isInMemoria(Funzioni.LOCALI_PROPRIETARIO))
			{
				listaLocali = Funzioni.caricaOggettoMemoria(Funzioni.LOCALI_PROPRIETARIO) as List<OggettoLocale>;

			}
			else {
				getEventi_Locali_Proprietario();
				return;
			}

			if (Funzioni.isInMemoria(Funzioni.EVENTI_PROPRIETARIO))
			{
				listaEventi = Funzioni.caricaOggettoMemoria(Funzioni.EVENTI_PROPRIETARIO) as List<OggettoEvento>;

				mostraRicevute();
			}


			// Runs even after cached data was displayed, so the list is drawn twice: first from
			// the cache, then from the fresh fetch.
			getEventi_Locali_Proprietario();
		}


		/// <summary>
		/// Callers do not await this async void method; a failure in either fetch or in caching
		/// shows the alert and keeps the previous lists.
		/// </summary>
		private async void getEventi_Locali_Proprietario()
		{
			try {
				

				var result = await FunzioniFirebase.getLocaliProprietario(Proprietario.ID);

				listaLocali = result.Values.ToList();

				listaEventi = await FunzioniFirebase.eventidaLocali(listaLocali);

				// Both caches are written only after both fetches have succeeded.
				Funzioni.salvaOggettoMemoria(Funzioni.LOCALI_PROPRIETARIO, listaLocali);
				Funzioni.salvaOggettoMemoria(Funzioni.EVENTI_PROPRIETARIO, listaEventi);

				mostraRicevute();

			}
			catch (Exception)
			{
				await DisplayAlert("Errore", "Controlla la connessione e ricarica la pagina.", "Indietro");
			}
		}

		void mostraRicevute()
		{
			foreach (OggettoEvento evento in listaEventi)
			{
				OggettoLocale locale = Funzioni.localeDaID(evento.Locale, listaLocali);

				evento.NomeLocale = locale.Nome;

				evento.colorePrimario = SetterColori.ColorePrimario(locale);
				evento.coloreScuro = SetterColori.ColoreScuro(locale);
				evento.Font = SetterColori.FontSetter(locale);
				evento.FontSize = SetterColori.GrandezzaFontString(locale);
			}

			// Sort uses OggettoEvento's own ordering; Reverse then puts the list in the opposite
			// order.
			listaEventi.Sort();
			listaEventi.Reverse();

			// Reapplies the current segment's filter by calling the change handler directly with
			// the selected index.
			cambia_cosa_vedere(SegmentControl, new SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs { NewValue = SegmentControl.SelectedSegment });
		}


		void cambia_cosa_vedere(object sender, SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs e)
		{
			listaParametri.ItemTemplate.Values.Clear();

			// Segment 0 shows unpaid events that have ended, and segment 1 shows paid events; any
			// other index leaves ItemsSource unchanged.
			switch (e.NewValue)
			{
				case 0:

					listaParametri.ItemsSource = listaEventi.Where(item => !item.Saldato && item.FineEvento < data_corrente).ToList();

					break;

				case 1:

					listaParametri.ItemsSource = listaEventi.Where(item => item.Saldato == true).ToList();

					break;
			}
		}

		async void eventoSelezionato(object sender, SelectedItemChangedEventArgs e)
		{
			// Clearing SelectedItem after navigation raises this event again with no selection,
			// and this check ends that call.
			if (((ListView)sender).SelectedItem == null)
				return;

			OggettoEvento Evento = e.SelectedItem as OggettoEvento;


			if (Evento != null)
			{

				var Locale = Funzioni.localeDaID(Evento.Locale, listaLocali);


				if (Locale == null)
				{

					await DisplayAlert("Errore", "Il Locale di " + Evento.NomeEvento + " non trovato.", "Ok");

					return;
				}

				NavigationPage newPage_EventoSpecifico = new NavigationPage(new Ricevuta(Evento, Locale))
				{

					BarBackgroundColor = SetterColori.ColorePrimario(Locale),
					BarTextColor = Color.White
				};
				NavigationPage.SetHasNavigationBar(newPage_EventoSpecifico, false);

				await Navigation.PushAsync(newPage_EventoSpecifico);

				((ListView)sender).SelectedItem = null;

			}
		}

		void listaParametri_Refreshing(object sender, EventArgs e)
		{
			getEventi_Locali_Proprietario();

			dataAdesso();

			// Called at once, because the fetch and dataAdesso are not awaited; the list changes
			// later, when the fetch completes.
			listaParametri.EndRefresh();
		}

		bool isFinished(OggettoEvento evento)
		{
			if (evento.FineEvento < data_corrente)
				return true;
			else
				return false;
		}

		async void dataAdesso()
		{
			data_corrente = await FunzioniFirebase.getData();
		}
	}
}
