/*
 * Shows the staff of one venue, switching between PR users and collaborators with a segmented
 * control. Both lists are static, so every instance of the page shares them, and they are handed
 * to AggiungiDipendenti. leggiMemoria reads both lists from local storage keyed by venue ID. If
 * either is missing, it calls scaricaLista, which downloads both from Firebase, caches them, and
 * then binds the selected list through cambiaCosaVisualizzare. Tapping an item lets the user
 * delete it from Firebase and the cache, or open its profile page.
 */
using System;
using System.Collections.Generic;
using SelnoNix.Firebase;
using SelnoNix.Oggetti;
using SelnoNix.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Proprietario.Gestione_Personale
{
    public partial class ListaDipendenti : ContentPage
    {
        //Lista dei collaboratori del locale corrente
        public static List<OggettoCollaboratore> listaCollab = new List<OggettoCollaboratore>();

        /// <summary>
        /// PR users of the venue loaded most recently; leggiMemoria and scaricaLista overwrite it,
        /// replacing whatever another page instance left here.
        /// </summary>
        public static List<OggettoUtente> listaPr = new List<OggettoUtente>();

        //Stabilisce che locale ha cliccato l'utente 
        private OggettoLocale localeCorrente;
        /// <summary>
        /// Runs again each time the page comes back into view, so the lists are re-read from the
        /// cache after returning from AggiungiDipendenti.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            listaDipendenti.ItemTemplate.Values.Clear();
            leggiMemoria();
        }

        public ListaDipendenti(OggettoLocale locale)
        {
            if (listaDipendenti != null)
            {
                listaDipendenti.ItemTemplate.Values.Clear();
            }
            InitializeComponent();
            settaIos();
            // Must be set before the colour setters and leggiMemoria, which read the venue's ID
            // and theme.
            localeCorrente = locale;

            listaDipendenti.ItemTemplate = new DataTemplate(typeof(celle.cella_Utente));
            Title = "Dipendenti";
            sfondo.Source = SetterColori.ImmagineBackground(localeCorrente);
            view_segmented.BackgroundColor = SetterColori.ColorePrimario(localeCorrente);
            SegmentControl.SelectedTextColor = SetterColori.ColorePrimario(localeCorrente); 
            ToolbarItems.Add(new ToolbarItem("Aggiungi", "add_icon.png", () =>
            {
                // Passes the same static list instances this page binds, not copies.
                Navigation.PushAsync(new AggiungiDipendenti(localeCorrente, listaPr, listaCollab));

            }));
            leggiMemoria();
        }

        private void leggiMemoria()
        {
            // Keys are the prefix plus the venue ID, so venue "42" uses "PR_LOCALE42" and
            // "COLLAB_LOCALE42". If either key is missing, both lists are downloaded again and the
            // method returns, because scaricaLista does its own binding.
            if (Funzioni.isInMemoria("PR_LOCALE" + localeCorrente.IDlocale))
            {
                // If the stored object is not a List<OggettoUtente>, the as cast yields null.
                listaPr = Funzioni.caricaOggettoMemoria("PR_LOCALE" + localeCorrente.IDlocale) as List<OggettoUtente>;
            }
            else
            {
                scaricaLista();
                return;
            }
            if (Funzioni.isInMemoria("COLLAB_LOCALE" + localeCorrente.IDlocale))
            {
                listaCollab = Funzioni.caricaOggettoMemoria("COLLAB_LOCALE" + localeCorrente.IDlocale) as List<OggettoCollaboratore>;
            }
            else
            {
                scaricaLista();
                return;
            }
            listaDipendenti.IsVisible = true; 
            // Segment 0 shows PR users and segment 1 shows collaborators.
            cambiaCosaVisualizzare(SegmentControl.SelectedSegment);  
        }

        /// <summary>
        /// Async void, so callers continue immediately; the list is shown only after both downloads
        /// finish. IsRefreshing is reset to false after an error too.
        /// </summary>
        private async void scaricaLista()
        {
            try
            {
                listaDipendenti.IsRefreshing = true;
                // PR users are downloaded and cached first; an exception here skips the
                // collaborator download and jumps to the alert.
                listaPr =  await FunzioniFirebase.scaricaPrLocale(localeCorrente.IDlocale);  
                Funzioni.salvaOggettoMemoria("PR_LOCALE" + localeCorrente.IDlocale, listaPr);

                listaCollab = await FunzioniFirebase.CollaboratoriLocale(localeCorrente.IDlocale);  
                Funzioni.salvaOggettoMemoria("COLLAB_LOCALE" + localeCorrente.IDlocale, listaCollab);
                

                // Binding waits until both downloads have finished, so the view never mixes a
                // fresh list with a stale one.
                cambiaCosaVisualizzare(SegmentControl.SelectedSegment);
            }
            catch (Exception ex)
            { 
                await DisplayAlert("Errore","Si è verificato un errore. Controlla la connessione e ricarica la pagina.","Indietro");
            }
            // Runs after success or failure, so the spinner stops and the list becomes visible
            // even when the download failed.
            listaDipendenti.IsRefreshing = false;
            listaDipendenti.IsVisible = true;
        }
        private void segmented_action(object sender, SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs e)
        {
            listaDipendenti.ItemTemplate.Values.Clear();
            cambiaCosaVisualizzare(SegmentControl.SelectedSegment);
        }

        private   void listaDipendenti_Refreshing(object sender, EventArgs e)
        {
             // Returns before the download ends, because scaricaLista is async void.
             scaricaLista();
        }
        private async void listaDipendenti_ItemTapped(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem at the end of this handler raises it again with null, and this
            // guard ignores that second call.
            if (((ListView)sender).SelectedItem == null)
            {
                return;
            }

            OggettoCollaboratore collab = null;
            OggettoUtente pr = null;
            string nominativo = "";
            // The cast follows the current segment, so the bound list must match it: segment 0
            // holds OggettoUtente, anything else OggettoCollaboratore.
            if (SegmentControl.SelectedSegment == 0)
            {
                pr = (OggettoUtente)((ListView)sender).SelectedItem;
                nominativo = pr.Nome + " " + pr.Cognome;
            }
            else
            {
                collab = (OggettoCollaboratore)((ListView)sender).SelectedItem;
                nominativo = collab.Nome + " " + collab.Cognome; 
            }
            // Only one of pr and collab is non-null, so only one of the branches below runs.
            var action = await DisplayActionSheet(nominativo, "Indietro", null, "Licenzia", "Anteprima");
            if (action == "Licenzia")
            {
                string path = "";
                #region cancella
                if (collab != null)
                {
                    // For venue "42" and collaborator "7", the path is "CollaboratoriLocali/42/7".
                    path = "CollaboratoriLocali/" + localeCorrente.IDlocale + "/" + collab.ID;
                    try
                    {
                        // The local list and the cache change only after the remote delete
                        // succeeds; if it throws, the item stays in place.
                        await FunzioniFirebase.EliminaOggetto(path);
                        listaCollab.Remove(collab);
                        // Binding an empty list first forces the ListView to reload, because
                        // assigning the same instance again is not seen as a change.
                        listaDipendenti.ItemsSource = new List<OggettoCollaboratore>();
                        listaDipendenti.ItemsSource = listaCollab;

                        Funzioni.salvaOggettoMemoria("COLLAB_LOCALE"+localeCorrente.IDlocale, listaCollab);
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert("Errore", "Non è stata possibile completare l'operazione: \n" + ex.Message, "Ok", null);
                    }
                }
                if (pr != null)
                {
                    // PR entries are stored under "Pr/{venue ID}/{IDutente}".
                    path = "Pr/" + localeCorrente.IDlocale + "/" + pr.IDutente;
                    try
                    {
                        await FunzioniFirebase.EliminaOggetto(path);

                        listaPr.Remove(pr);
                        listaDipendenti.ItemsSource = new List<OggettoUtente>();
                        listaDipendenti.ItemsSource = listaPr;
                        Funzioni.salvaOggettoMemoria("PR_LOCALE" + localeCorrente.IDlocale, listaPr);
                    }
                    catch (Exception ex)
                    {
                        await DisplayAlert("Errore", "Non è stata possibile completare l'operazione \n" + ex.Message, "Ok", null);
                    }

                }
                #endregion
            }
            else if (action == "Anteprima")
            {
                if(pr != null)
                {
                    await Navigation.PushAsync(new Eventi.PaginaUtente(pr));
                }
                if (collab != null)
                {
                    await Navigation.PushAsync(new Eventi.PaginaUtente(collab));
                }
            }
            ((ListView)sender).SelectedItem = null;
            
        }

        private void cambiaCosaVisualizzare(int indice)
        {
            // The same empty-list reset as above; for any index other than 0 or 1, the list stays
            // empty.
            listaDipendenti.ItemsSource = new List<OggettoUtente>();
            switch (indice)
            {
                case 0:
                    //Selezionato PR
                    listaDipendenti.ItemsSource = listaPr;
                    break;
                case 1:
                    //Selezionato Lavoratore
                    listaDipendenti.ItemsSource = listaCollab;
                    break;
                default:
                    break;
            }
        }
        private void settaIos()
        {
            // Shows row separators only on iOS.
            if (Device.RuntimePlatform == Device.iOS)
            {
                listaDipendenti.SeparatorVisibility = SeparatorVisibility.Default;
            }
        }
    }
}
