/*
 * Builds the owner's detail page for one event: a header card styled from the venue through
 * SetterColori, followed by a ListView of InfoLista rows. The constructor fills both fields before
 * anything reads them, draws the header, adds the fixed rows, and then adds the Modifica/Elimina
 * rows allowed by the event's start date and type. Tapping a row is routed by its Chiave string,
 * either to another page or to deletion. Deletion removes the event from Firebase and from
 * Memoria, then resets the app root to the owner menu.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using SelnoNix.Firebase;
using SelnoNix.Oggetti;
using SelnoNix.Proprietario.Gestione_Personale;
using SelnoNix.Proprietario.Locali;
using SelnoNix.Utility;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Proprietario.Eventi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaginaEvento : ContentPage
    {

        /// <summary>
        /// Backing list for listaParametri; each row's Chiave must match a case in
        /// listaParametri_ItemSelected or tapping the row does nothing.
        /// </summary>
        private List<InfoLista> lista = new List<InfoLista>();
        private OggettoEvento eventoCorrente;
        /// <summary>
        /// Black at 35% alpha, giving the date and name frames a translucent background over the
        /// cover image.
        /// </summary>
        public Color alph = new Color(0, 0, 0, 0.35);
        private OggettoLocale LocaleCorrente;
        public PaginaEvento(OggettoEvento evento, OggettoLocale locale)
        {
            InitializeComponent();
            settaIos();
            // Both fields are set before generaCellaEvento and PopolaLista, which read them;
            // moving these lines below those calls would dereference null.
            LocaleCorrente = locale;
            eventoCorrente = evento;
            frame_data.BackgroundColor = alph;
            frame_nome.BackgroundColor = alph;
            NavigationPage.SetHasBackButton(this, true);
         
            generaCellaEvento();
            Title = evento.NomeEvento;
            // Must run before aggiungiOpzioniModifica so the Modifica and Elimina rows end up last
            // in the list.
            PopolaLista();
            aggiungiOpzioniModifica();
            // Height per row so the list doesn't scroll inside the ScrollView; each ViewCell asks
            // for 45, so 8 rows give 360. Set once every row, options included, is in.
            listaParametri.HeightRequest = lista.Count * 45;

        }

        /// <summary>
        /// Only an event starting after the current local time gets a Modifica row, and Elimina is
        /// added only when Tipo equals exactly "Lista"; a future event with Tipo "Lista,Tavolo"
        /// fails Equals and shows the warning instead.
        /// </summary>
        private void aggiungiOpzioniModifica()
        {
            if (eventoCorrente.DataInizioEvento > DateTime.Now)
            {
                lista.Add(new InfoLista()
                { Chiave = "Modifica", Parametro = "",ColoreFont = Color.Gold});
                if(eventoCorrente.Tipo.Equals("Lista"))
                    lista.Add(new InfoLista()
                    { Chiave = "Elimina", Parametro = "",ColoreFont = Color.Red});
                else
                {
                    Layout_Avvertenza.IsVisible = true;
                    TestoAvvertenza.Text = "Questo evento non puo' essere eliminato perche' sono attive le prevendite o i tavoli";
                }
            }
            else
            {
                // A past event shows the warning with whatever text the XAML gives
                // TestoAvvertenza, since none is set here.
                Layout_Avvertenza.IsVisible = true;
            }
        }

        private async Task EliminaEvento()
        {
            // DisplayAlert returns true only for the "Ok" button.
            var info = await DisplayAlert("Attenzione","Sei Sicuro di voler eliminare questo evento? Non potrai piu' ripristinarlo e " +
                                                       "i dati associati si perderanno", "Ok", "Annulla");
            if (!info) return;
            // Memoria and the navigation stack are updated only when Firebase reports success.
            if (await FunzioniFirebase.EliminaOggetto("Eventi/"+eventoCorrente.IDEvento))
            {
                Memoria.eliminaEventoMemoria(eventoCorrente);
                await Navigation.PopAsync();
            }
            // Runs whether or not deletion succeeded, replacing the whole navigation stack with a
            // fresh owner menu.
            Application.Current.MainPage = new NavigationPage(new Menu.MasterDetailMenu(Menu.MasterDetailMenu.Proprietario));
        }
        
        /// <summary>
        /// Five rows are always added; Prevendita and Tavoli rows depend on substring checks, so a
        /// Tipo holding both words adds both. For example, nPrevendita 12 and NumeroPrevendite 50
        /// produce "12/50".
        /// </summary>
        private void PopolaLista()
        {
            // "C2" with it-IT formats a price of 10 as "10,00 €", whatever the device culture.
            lista.Add(new InfoLista(){Chiave = "Prezzo",Parametro = eventoCorrente.Prezzo.ToString("C2",
                  new CultureInfo("it-IT")),ColoreFont = SetterColori.ColorePrimario(LocaleCorrente)});
            lista.Add(new InfoLista(){Chiave = "Statistiche", Parametro = "",ColoreFont = SetterColori.ColorePrimario(LocaleCorrente)});
            lista.Add(new InfoLista(){Chiave = "Locale", Parametro = "",ColoreFont = SetterColori.ColorePrimario(LocaleCorrente)});
            lista.Add(new InfoLista(){Chiave = "Dipendenti", Parametro = "",ColoreFont = SetterColori.ColorePrimario(LocaleCorrente)});
            lista.Add(new InfoLista()
            {
                Chiave = "Lista", Parametro = eventoCorrente.nLista.ToString(),ColoreFont = SetterColori.ColorePrimario(LocaleCorrente)
            });
            if(eventoCorrente.Tipo.Contains("Prevendita"))
            lista.Add(new InfoLista()
            {
                Chiave = "Prevendita", Parametro = eventoCorrente.nPrevendita+"/"+eventoCorrente.NumeroPrevendite,ColoreFont = SetterColori.ColorePrimario(LocaleCorrente)
            });
            if (eventoCorrente.Tipo.Contains("Tavolo"))
                lista.Add(new InfoLista()
                {
                    Chiave = "Tavoli",
                    Parametro = eventoCorrente.nTavoli+"/"+eventoCorrente.NumeroTavoli,
                    ColoreFont = SetterColori.ColorePrimario(LocaleCorrente)
                });
            
            // The ListView receives this same List instance, and the later option rows are
            // appended to it.
            listaParametri.ItemsSource = lista;
        }

        private void generaCellaEvento()
        {
            NomeEvento.FontFamily = SetterColori.FontSetter(LocaleCorrente);
            NomeEvento.FontSize = SetterColori.GrandezzaFont(LocaleCorrente);
            NomeLocale.Text = LocaleCorrente.Nome;
            sfondo.Source = SetterColori.ImmagineBackground(LocaleCorrente);
            coloreLocale.Color = SetterColori.ColorePrimario(LocaleCorrente);
            ombraLocale.Color = SetterColori.ColoreScuro(LocaleCorrente);
            // A null top icon hides the image instead of leaving an empty slot.
            if (eventoCorrente.iconaTop == null)
            {
                IconaTop.IsVisible = false;
            }
            else
                IconaTop.Source = eventoCorrente.iconaTop;
            ImmagineCopertinaLocale.Source = eventoCorrente.ImmagineCopertina;
            GiornoInizioEvento.Text = eventoCorrente.DataInizioEvento.ToString("dd");
            // "MMM" uses the current culture; dots become spaces and are trimmed, so an
            // abbreviation such as "gen." shows as "gen".
            MeseInizioEvento.Text = eventoCorrente.DataInizioEvento.ToString("MMM").Replace('.', ' ').TrimEnd();
            OrarioInizioEvento.Text = eventoCorrente.DataInizioEvento.ToString("HH:mm");
            NomeEvento.Text = eventoCorrente.NomeEvento;
        }

        private async void listaParametri_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
               // The handler clears SelectedItem after each tap, which raises this event again
               // with null; this return ends that second call and lets the same row be tapped
               // again.
               if (e.SelectedItem == null) return;
            InfoLista item = e.SelectedItem as InfoLista;
            switch (item.Chiave)
            {
                // The Lista, Prevendita and Tavoli rows all open PaginaPartecipanti and pass the
                // tapped row along, so that page receives the category and its count.
                case "Lista":
                    await Navigation.PushAsync(new PaginaPartecipanti(item,eventoCorrente.IDEvento,LocaleCorrente));
                    break;
                case "Prevendita":
                    await Navigation.PushAsync(new PaginaPartecipanti(item,eventoCorrente.IDEvento,LocaleCorrente));
                    break;
                case "Tavoli":
                    await Navigation.PushAsync(new PaginaPartecipanti(item,eventoCorrente.IDEvento,LocaleCorrente));
                    break;
                case "Locale":
                    await Navigation.PushAsync(new PaginaLocale( LocaleCorrente));
                    break;
                case "Dipendenti":
                    await Navigation.PushAsync(new ListaDipendenti(LocaleCorrente));
                    break;
                case "Statistiche":
                    await Navigation.PushAsync(new Statistiche_evento(eventoCorrente, LocaleCorrente));
                    break;
                case "Modifica":
                    await Navigation.PushAsync(new FormNuovoEvento(LocaleCorrente,eventoCorrente));
                    break;
                // Awaited here so the selection reset below runs only after the confirmation
                // dialog and the delete attempt have finished.
                case "Elimina":
                    await EliminaEvento();
                    break;
            }

            ((ListView)sender).SelectedItem = null;
        }

        void settaIos()
        {
        }
    }
}
