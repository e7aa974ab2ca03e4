/*
 * Shows the participants of one event for a single ticket kind, chosen by the key of the InfoLista
 * passed in: "Lista", "Prevendita" or "Tavoli". The constructor stores the key and the event ID,
 * then starts the matching loader. That loader fetches the users from Firebase.FunzioniFirebase
 * and binds them to listaPartecipanti. Pull-to-refresh runs the same loader again, chosen by the
 * same key. Any loading failure is reported by MostraErrore as a list header, and tapping a row
 * opens PaginaUtente for that user.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Proprietario.Eventi
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaginaPartecipanti : ContentPage
    {
        /// <summary>
        /// Ticket kind key. It picks the loader both at construction and on refresh, so any other
        /// value loads nothing.
        /// </summary>
        private string tipo_Biglietto;
        private string IDEvento;
        Oggetti.OggettoLocale corrente;


        public PaginaPartecipanti(InfoLista tipo, string IdEvento, Oggetti.OggettoLocale input)
        {
            tipo_Biglietto = tipo.Chiave;
            IDEvento = IdEvento;
            corrente = input;

            // The toolbar item only shows the parameter text. No command is attached to it.
            ToolbarItems.Add(new ToolbarItem { Text = tipo.Parametro });

            InitializeComponent();

            listaPartecipanti.ItemTemplate = new DataTemplate(typeof(celle.cella_Utente));

            // The three keys are distinct, so at most one branch runs. An unknown key leaves the
            // page with no title and an empty list.
            if (tipo_Biglietto == "Lista")
            {
                // The loaders are async void and are not awaited, so the constructor returns
                // before the data arrives and the list fills in later.
                PopolaLista();
                Title = tipo_Biglietto;
            }
            else if (tipo_Biglietto == "Prevendita")
            {
                PopolaPrevendita();
                Title = tipo_Biglietto;
            }
            if (tipo_Biglietto == "Tavoli")
            {
                PopolaTavoli();
                Title = tipo_Biglietto;
            }

            sfondo.Source = Utility.SetterColori.ImmagineBackground(corrente);
        }

        private async void PopolaTavoli()
        {
            try
            {
                // Any exception from the fetch, such as a network failure, is caught below and
                // shown as the list header instead of escaping the async void method.
                List<Oggetti.OggettoUtente> partecipanti = await Firebase.FunzioniFirebase.GetUtentiTavoliEvento(IDEvento);
                // An empty result keeps the background, and still replaces the rows so that a
                // refresh that returns nothing leaves none on screen.
                if (partecipanti.Count != 0)
                    listaPartecipanti.BackgroundColor = Color.White;
                listaPartecipanti.ItemsSource = partecipanti;
            }
            catch (Exception)
            {
                MostraErrore("Si è verificato un errore. Controlla la connessione e riprova.");
            }
        }

        private async void PopolaPrevendita()
        {
            try
            {
                List<Oggetti.OggettoUtente> partecipanti = await Firebase.FunzioniFirebase.GetPrevenditaEvento(IDEvento);
                if (partecipanti.Count != 0)
                    listaPartecipanti.BackgroundColor = Color.White;
                listaPartecipanti.ItemsSource = partecipanti;
            }
            catch (Exception)
            {
                MostraErrore("Si è verificato un errore. Controlla la connessione e riprova.");
            }
        }

        private async void PopolaLista()
        {
            try
            {
                List<Oggetti.OggettoUtente> partecipanti = await Firebase.FunzioniFirebase.GetListaEvento(IDEvento);
                if (partecipanti.Count != 0)
                    listaPartecipanti.BackgroundColor = Color.White;
                listaPartecipanti.ItemsSource = partecipanti;
            }
            catch (Exception)
            {
                MostraErrore("Si è verificato un errore. Controlla la connessione e riprova.");
            }
        }


        private async void listaPartecipanti_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with a null item, and this
            // check ignores it.
            if (e.SelectedItem == null)
                return;
            SelnoNix.Oggetti.OggettoUtente ute = e.SelectedItem as SelnoNix.Oggetti.OggettoUtente;
            // The selection is cleared only after the push completes, so the same row can be
            // tapped again on return.
            await Navigation.PushAsync(new PaginaUtente(ute));
            ((ListView)sender).SelectedItem = null;

        }

        private void listaPartecipanti_Refreshing(object sender, EventArgs e)
        {
            // The refresh uses the same key dispatch as the constructor but leaves the title as it
            // is.
            if (tipo_Biglietto == "Prevendita")
                PopolaPrevendita();
            else if (tipo_Biglietto == "Lista")
                PopolaLista();
            else if (tipo_Biglietto == "Tavoli")
                PopolaTavoli();

            // The loader is not awaited, so the refresh spinner stops right away rather than when
            // the new rows arrive.
            listaPartecipanti.IsRefreshing = false;
        }

        private void MostraErrore(string msg)
        {
            // Each call replaces the whole header with a new image and message block. The existing
            // rows and the ItemsSource are left as they were.
            var header = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 500,
                WidthRequest = 300,
                Children = {
                    new Image{
                        VerticalOptions=LayoutOptions.Center,
                        HorizontalOptions= LayoutOptions.CenterAndExpand,
                        Source="ic_people_black.png",
                        Aspect= Aspect.AspectFill,
                        Margin= new Thickness(0,50,0,0),
                        HeightRequest=180,
                        WidthRequest=180
                    },
                    new Label{
                        HorizontalOptions=LayoutOptions.FillAndExpand,
                        VerticalOptions=LayoutOptions.StartAndExpand,
                        HorizontalTextAlignment=TextAlignment.Center,
                        VerticalTextAlignment=TextAlignment.Center,
                        FontAttributes= FontAttributes.Bold,
                        TextColor=Color.LightSlateGray,
                        Text= msg,
                        FontSize=25
                    }
                }
            };
            listaPartecipanti.Header = header;
        }
    }
}
