/*
 * Lets a venue owner pick people to add as staff, in two groups chosen by a segmented control:
 * users in segment 0 and collaborators in segment 1. All users and collaborators are downloaded
 * from Firebase, those already on staff (giaPr, giaCollab) are removed, and the rest are sorted
 * and bound to listaDipendenti. Search text narrows the current group by full name into ricerca_pr
 * or ricerca_collab. Confirming a row writes to Firebase, appends the person to the staff list,
 * saves that list locally under a key built from the venue ID, and removes the row from both the
 * full list and the search list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelnoNix.Firebase;
using SelnoNix.Oggetti;
using SelnoNix.Proprietario.Eventi;
using SelnoNix.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Proprietario.Gestione_Personale
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AggiungiDipendenti : ContentPage
    {

        /// <summary>
        /// Venue being staffed; its IDlocale builds every Firebase path and local storage key, and
        /// it supplies the page colours.
        /// </summary>
        private OggettoLocale localeCorrente;

        /// <summary>
        /// Candidate lists, replaced on each download; once mostraPersonaleDiInteresse has run they
        /// hold only people not yet on staff.
        /// </summary>
        private List<OggettoUtente> listaUtenti = new List<OggettoUtente>();
        private List<OggettoCollaboratore> listaCollaboratori = new List<OggettoCollaboratore>();

        //DIPENDENTI GIA PRESENTI
        private List<OggettoCollaboratore> giaCollab;
        /// <summary>
        /// Staff already present, either passed in by the caller or downloaded; a successful
        /// addition appends to it.
        /// </summary>
        private List<OggettoUtente> giaPr;

        /// <summary>
        /// Search results start empty, so eliminaElementoDaLista can remove from them before any
        /// search has run.
        /// </summary>
        private List<OggettoUtente> ricerca_pr = new List<OggettoUtente>();
        private List<OggettoCollaboratore> ricerca_collab = new List<OggettoCollaboratore>();

        /// <summary>
        /// The staff lists are stored by reference, so additions made here also grow the caller's
        /// lists.
        /// </summary>
        public AggiungiDipendenti(OggettoLocale locale, List<OggettoUtente> vecchiPr, List<OggettoCollaboratore> vecchiCollab)
        {
            localeCorrente = locale;
            giaCollab = vecchiCollab;
            giaPr = vecchiPr;
            // InitializeComponent must run before UIPagina and the ItemTemplate assignment,
            // because both use controls declared in XAML.
            InitializeComponent();
            // The download starts without being awaited, so giaPr and giaCollab can still be null
            // when scaricaLista finishes; mostraPersonaleDiInteresse then filters nobody out.
            if(giaPr==null || giaCollab == null)
            {
                scaricaTutto();
            }
            scaricaLista();

            Title = "Aggiungi Dipendenti";

            UIPagina();
            listaDipendenti.ItemTemplate = new DataTemplate(typeof(celle.cella_Utente));
        }


        /// <summary>
        /// This overload downloads the current staff itself; rows use cella_Utente as in the other
        /// constructor.
        /// </summary>
        public AggiungiDipendenti(OggettoLocale locale)
        {
            localeCorrente = locale;

            InitializeComponent();
            UIPagina();
            listaDipendenti.ItemTemplate = new DataTemplate(typeof(celle.cella_Utente));

            // Downloads candidates and current staff together, then fills the list for the
            // selected segment.
            scaricaTutto();



            Title = "Aggiungi Dipendenti";
        }

        /// <summary>
        /// The order matters: the staff lists must be assigned before mostraPersonaleDiInteresse,
        /// or nobody is filtered out. async void, so errors are handled here.
        /// </summary>
        private async void scaricaTutto()
        {
            try
            {
                // getUtenti2Id returns a dictionary, and only its values are kept.
                var dicUtente = await FunzioniFirebase.getUtenti2Id();
                listaUtenti = dicUtente.Values.ToList();

                listaCollaboratori = await FunzioniFirebase.scaricaCollaboratori();

                giaPr = await FunzioniFirebase.scaricaPrLocale(localeCorrente.IDlocale);
                giaCollab = await FunzioniFirebase.CollaboratoriLocale(localeCorrente.IDlocale);

                mostraPersonaleDiInteresse(seg_control_dipendenti.SelectedSegment);
            }
            catch(Exception e)
            {
 
                // A failure in any of the four downloads shows the same alert, and fields keep
                // whatever was assigned before the failure.
                await DisplayAlert("Errore", "Si è verificato un errore.Controllare la connessione e riprovare.", "Ok");
            }

        }

        /// <summary>
        /// Colours come from the venue, and the search bar background is set only on iOS.
        /// </summary>
        private void UIPagina()
        {
            sfondo.Source = SetterColori.ImmagineBackground(localeCorrente);

            seg_control_dipendenti.BackgroundColor = SetterColori.ColorePrimario(localeCorrente);
            view_segmented.BackgroundColor = SetterColori.ColorePrimario(localeCorrente);
            seg_control_dipendenti.SelectedTextColor = SetterColori.ColorePrimario(localeCorrente);

            if (Device.RuntimePlatform == Device.iOS)
            {
                Ricerca.BackgroundColor = SetterColori.ColorePrimario(localeCorrente);
            }
            


        }

        /// <summary>
        /// Refreshes only the candidate lists and keeps the staff lists as they are. It returns a
        /// Task so the pull-to-refresh handler can await it.
        /// </summary>
        private async Task scaricaLista()
        {

            try
            {
                var dicUtente = await FunzioniFirebase.getUtenti2Id();
                listaUtenti = dicUtente.Values.ToList();


                listaCollaboratori = await FunzioniFirebase.scaricaCollaboratori();





                listaDipendenti.SeparatorColor = Color.Gray;



                mostraPersonaleDiInteresse(seg_control_dipendenti.SelectedSegment);
            }
            catch(Exception e)
            {
 
                await DisplayAlert("Errore", "Si è verificato un errore.Controllare la connessione e riprovare.", "Ok");
            }


        }

        private void Cambia_valore_segmented(object sender, SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs e)
        {
            mostraPersonaleDiInteresse(seg_control_dipendenti.SelectedSegment);
        }

        /// <summary>
        /// Indices other than 0 and 1 change nothing. Except compares items with the element type's
        /// Equals and GetHashCode and also drops duplicates. For example, [A, B, C] minus [B] gives
        /// [A, C]. Sort uses the element type's default comparer.
        /// </summary>
        private void mostraPersonaleDiInteresse(int indice)
        {
            switch (indice)
            {
                case 0:
                    if (giaPr != null && giaPr.Count != 0)
                    {
                        // The full list itself is overwritten, so later searches and removals work
                        // on the filtered candidates.
                        listaUtenti = listaUtenti.Except(giaPr).ToList();
                    }
                    listaUtenti.Sort();
                    listaDipendenti.ItemsSource = listaUtenti;


                    break;
                case 1:

                    if (giaCollab != null && giaCollab.Count != 0)
                    {
                        listaCollaboratori = listaCollaboratori.Except(giaCollab).ToList();
                    }
                    listaCollaboratori.Sort();
                    listaDipendenti.ItemsSource = listaCollaboratori;

                    break;
            }
        }

        /// <summary>
        /// Both sides are lowercased, so "ros" matches "Rossi Mario", and empty text matches
        /// everyone because Contains("") is true. In segment 1, an empty collaborator list leaves
        /// the current source unchanged.
        /// </summary>
        private void Ricerca_TextChanged(object sender, EventArgs e)
        {
            string keyword = Ricerca.Text.ToLower();

            if (seg_control_dipendenti.SelectedSegment == 0)
            {
                ricerca_pr = listaUtenti.Where(item => item.NomeCompleto.ToLower().Contains(keyword)).ToList();


                listaDipendenti.ItemsSource = ricerca_pr;
            }
            else {

                if (listaCollaboratori.Count() != 0) {
                    ricerca_collab = listaCollaboratori.Where(item => item.NomeCompleto.ToLower().Contains(keyword)).ToList();
                    listaDipendenti.ItemsSource = ricerca_collab;
                }
 

            }

        }

        private async void listaDipendenti_Refreshing(object sender, EventArgs e)
        {
            // scaricaLista is awaited, so the spinner is turned off once the download finishes.
            listaDipendenti.IsRefreshing = true;
            await scaricaLista();
            listaDipendenti.IsRefreshing = false;
        }

        /// <summary>
        /// Clearing SelectedItem at the end raises this event again with null, which the early
        /// return absorbs.
        /// </summary>
        private async void listaDipendenti_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            if (((ListView)sender).SelectedItem == null)
            {
                return;
            }

            // These placeholders are replaced by the as-casts below; the segment decides which
            // type the row is.
            var collab = new OggettoCollaboratore();
            var pr = new OggettoUtente();

            if (seg_control_dipendenti.SelectedSegment == 0)
            {
                pr = e.SelectedItem as OggettoUtente;

                string message = "Aggiungere " + pr.NomeCompleto + " ai propri dipendenti?";
                // The action sheet returns the text of the tapped button; "Indietro" is the cancel
                // button.
                var action = await DisplayActionSheet(message, "Indietro", null, "Anteprima", "Si");

                if (action == "Si")
                {
                    // Adding a user takes two writes: a new uppercase GUID under
                    // Pr/{IDlocale}/{IDutente}, then isPR set to true on the user. The second
                    // write runs only if the first returns non-null, and a null result counts as
                    // failure.
                    if (await FunzioniFirebase.caricaOggettoFirebase("Pr/" + localeCorrente.IDlocale + "/" + pr.IDutente, Guid.NewGuid().ToString().ToUpper()) == null)
                    {
                        string s = "Non è stato possibile aggiungere " + pr.NomeCompleto + ". Riprova";

                        await DisplayAlert("Attenzione", s, "Ok");
                    }
                    else
                    {
                        if (await FunzioniFirebase.caricaOggettoFirebase("Utenti/" + pr.IDutente + "/isPR", true) == null)
                        {
                            var s = "Non è stato possibile aggiungere " + pr.NomeCompleto + ". Riprova";
                            await DisplayAlert("Attenzione", s, "Ok");
                        }

                        else
                        {
                            string s = pr.NomeCompleto + " è stato aggiunto con successo";
                            await DisplayAlert("Operazione Completata", s, "Ok");
                            // The local staff list is updated and saved under PR_LOCALE plus the
                            // venue ID before the row is removed from view.
                            giaPr.Add(pr);

                            Funzioni.salvaOggettoMemoria("PR_LOCALE" + localeCorrente.IDlocale, giaPr);

                            eliminaElementoDaLista(pr);
                        }

                    }
                }
                // "Anteprima" opens the profile without adding anyone.
                if (action == "Anteprima")
                {
                    await Navigation.PushAsync(new PaginaUtente(pr));
                }

            }
            else
            {
                collab = e.SelectedItem as OggettoCollaboratore;

                string message = "Aggiungere " + collab.NomeCompleto + " ai propri dipendenti?";
                var action = await DisplayActionSheet(message, "Indietro", null, "Anteprima", "Si");

                if (action == "Si")
                {
                    // Collaborators need only one write, with no flag on their record.
                    if (await FunzioniFirebase.caricaOggettoFirebase("CollaboratoriLocali/" + localeCorrente.IDlocale + "/" + collab.ID, Guid.NewGuid().ToString().ToUpper()) == null)
                    {
                        string s = "Non è stato possibile aggiungere " + collab.NomeCompleto + ". Riprova";

                        await DisplayAlert("Attenzione", s, "Ok");
                    }
                    else
                    {

                        string s = collab.NomeCompleto + " è stato aggiunto con successo";
                        await DisplayAlert("Operazione Completata", s, "Ok");
                        giaCollab.Add(collab);

                        // Saved under COLLAB_LOCALE plus the venue ID, mirroring the user branch.
                        Funzioni.salvaOggettoMemoria("COLLAB_LOCALE" + localeCorrente.IDlocale, giaCollab);

                        eliminaElementoDaLista(collab);


                    }
                }
                if (action == "Anteprima")
                {
                    await Navigation.PushAsync(new PaginaUtente(collab));
                }

            }




            ((ListView)sender).SelectedItem = null;

        }

        /// <summary>
        /// The branch is chosen by exact runtime type name, so a subclass matches neither branch.
        /// The item leaves both the full list and the search list. ItemsSource is first set to an
        /// empty list because assigning the same List instance again is ignored by the bindable
        /// property and would not redraw. If the search bar has focus, the search results are
        /// shown; otherwise the full list is.
        /// </summary>
        private void eliminaElementoDaLista(object o)
        {
            if (o.GetType().Name.Equals("OggettoUtente"))
            {
                var pr = (OggettoUtente)o;
                listaUtenti.Remove(pr);
                ricerca_pr.Remove(pr);

                listaDipendenti.ItemsSource = new List<OggettoUtente>();

                if (Ricerca.IsFocused)
                {
                    listaDipendenti.ItemsSource = ricerca_pr;
                }
                else
                {
                    listaDipendenti.ItemsSource = listaUtenti;
                }

            }

            if (o.GetType().Name.Equals("OggettoCollaboratore"))
            {
                var collab = (OggettoCollaboratore)o;
                listaCollaboratori.Remove(collab);

                ricerca_collab.Remove(collab);

                listaDipendenti.ItemsSource = new List<OggettoCollaboratore>();


                if (Ricerca.IsFocused)
                {
                    listaDipendenti.ItemsSource = ricerca_collab;
                }
                else
                {
                    listaDipendenti.ItemsSource = listaCollaboratori;
                }



            }
        }
    }
}
