/*
 * Shows the contacts the current user can chat with and opens a chat when one is selected. An
 * owner sees two lists switched by a segmented control: the PRs and the collaborators of their
 * venues. A collaborator sees the owners of the venues they work at. Lists are shown from a local
 * cache when present and then rebuilt from Firebase, with a loading popup only when nothing was
 * cached. Each rebuild saves the new lists back to the cache, and a search box filters the
 * selected list by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelnoNix.Utility;
using SelnoNix.Firebase;
using SelnoNix.Oggetti;
using SelnoNix.Proprietario.celle;
using SegmentedControl.FormsPlugin.Abstractions;
using Rg.Plugins.Popup.Extensions;
using SelnoNix.Popup;

namespace SelnoNix.Messaggistica
{
    public partial class Rubrica : ContentPage
    {
        /// <summary>
        /// Only the field for the constructor used is set; the other stays null and selects the
        /// owner or collaborator paths below.
        /// </summary>
        private OggettoCollaboratore collab_corrente;
        private OggettoProprietario prop_corrente;

        /// <summary>
        /// prop_contattabili feeds the collaborator view, while pr_contattabili and
        /// collab_contattabili feed the owner view's two segments.
        /// </summary>
        private List<OggettoProprietario> prop_contattabili = new List<OggettoProprietario>();
        private List<OggettoUtente> pr_contattabili = new List<OggettoUtente>();
        private List<OggettoCollaboratore> collab_contattabili = new List<OggettoCollaboratore>();

        public Rubrica(OggettoProprietario input)
        {
            this.Title = "Rubrica";
            prop_corrente = input;
            InitializeComponent();
            lista_rubrica.ItemTemplate = new DataTemplate(typeof(cella_Utente));
            leggiMemoria();

        }

       public Rubrica(OggettoCollaboratore input)
        {
            this.Title = "Rubrica";
            collab_corrente = input;
            InitializeComponent();
            // A collaborator has a single list, so the segment switch is hidden.
            view_segmented.IsVisible = false;
            lista_rubrica.ItemTemplate = new DataTemplate(typeof(cella_Utente));
            leggiMemoria();
        }

        private void leggiMemoria()
        {
            if(prop_corrente != null)
            {
                // The popup is skipped only when both owner lists are cached. Cached lists are
                // shown at once and then refreshed quietly.
                if(Funzioni.isInMemoria(Funzioni.RUBRICA_PROPRIETARIO_PR) && Funzioni.isInMemoria(Funzioni.RUBRICA_PROPRIETARIO_COLLAB))
                {
                    pr_contattabili = Funzioni.caricaOggettoMemoria(Funzioni.RUBRICA_PROPRIETARIO_PR) as List<OggettoUtente>;
                    collab_contattabili = Funzioni.caricaOggettoMemoria(Funzioni.RUBRICA_PROPRIETARIO_COLLAB) as List<OggettoCollaboratore>;
                    lista_rubrica.ItemsSource = pr_contattabili;
                    GeneraListaProprietario(false);
                }
                else
                {
                    GeneraListaProprietario(true);
                }
            }


            if (collab_corrente != null)
            {

                if(Funzioni.isInMemoria(Funzioni.RUBRICA_COLLABORATORE))
                {
                    prop_contattabili = Funzioni.caricaOggettoMemoria(Funzioni.RUBRICA_COLLABORATORE) as List<OggettoProprietario>;
                    lista_rubrica.ItemsSource = prop_contattabili;
                    GeneraListaCollaboratore(false);
                }
                else
                {

                    GeneraListaCollaboratore(true);
                }
            }
        }

        /// <summary>
        /// Called without awaiting from the constructor, so the page can appear before the list is
        /// built.
        /// </summary>
        private async void GeneraListaCollaboratore(bool should_show_loading_indicator)
        {
            if(should_show_loading_indicator)
                await Navigation.PushPopupAsync(new Loading_indicator(), true);

            // An empty venue list ends the method here and leaves any cached list shown and the
            // cache unchanged.
            List<OggettoLocale> listaLocali = await FunzioniFirebase.GetLocaliCollaboratore(collab_corrente.ID);

            if (listaLocali.Count == 0)
            {
                // Pops popups even when none was pushed (cached path), so a failure is ignored.
                try
                {
                    await Navigation.PopAllPopupAsync(true);
                }
                catch (Exception)
                {

                }
                return;
            }

            // Owners are fetched one request per venue, in sequence.
            foreach (OggettoLocale l in listaLocali)
            {
                OggettoProprietario prop = await FunzioniFirebase.GetProprietario(l.Proprietario);
                // Owners are matched by ID, so an owner of several venues, or one already in the
                // cached list, is added once; an owner not found is left out.
                if (prop != null && !prop_contattabili.Exists(item => item.ID.Equals(prop.ID)))
                {
                    prop_contattabili.Add(prop);
                }
            }

            // The list is saved only after every owner is fetched, so a cache hit always holds a
            // complete list. A copy is shown, since the cached list may be the one already bound.
            Funzioni.salvaOggettoMemoria(Funzioni.RUBRICA_COLLABORATORE, prop_contattabili);
            lista_rubrica.ItemsSource = prop_contattabili.ToList();

            try
            {
                await Navigation.PopAllPopupAsync(true);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Venues come from their own cache key. They are fetched and saved only when absent, so a
        /// venue list already cached is reused here and never refreshed.
        /// </summary>
        private async void GeneraListaProprietario(bool should_show_loading_indicator)
        {
            if(should_show_loading_indicator)
                await Navigation.PushPopupAsync(new Loading_indicator(), true);

           List<OggettoLocale> locali_prop = new List<OggettoLocale>();

            if (Funzioni.isInMemoria(Funzioni.LOCALI_PROPRIETARIO))
            {
                locali_prop = Funzioni.caricaOggettoMemoria(Funzioni.LOCALI_PROPRIETARIO) as List<OggettoLocale>;
            }
            else
            {


                // Only the dictionary's values are kept as the venue list.
                Dictionary<String, OggettoLocale> dictionary = await FunzioniFirebase.getLocaliProprietario(prop_corrente.ID);
                locali_prop = dictionary.Values.ToList();
                Funzioni.salvaOggettoMemoria(Funzioni.LOCALI_PROPRIETARIO, locali_prop);
            }
            // A failure while downloading PRs or collaborators shows an alert, and the popup is
            // closed afterwards in either case.
            try
            {
                if (locali_prop.Count == 0)
                {
                    try
                    {
                        await Navigation.PopAllPopupAsync(true);
                    }
                    catch (Exception)
                    {

                    }
                    return;
                }


                // Each list is saved as soon as it arrives. If the collaborator download fails,
                // the PR list is cached but the collaborator one is not, and leggiMemoria then
                // shows the popup again because it needs both.
                pr_contattabili = await FunzioniFirebase.scaricaPrLocali(locali_prop);
                Funzioni.salvaOggettoMemoria(Funzioni.RUBRICA_PROPRIETARIO_PR, pr_contattabili);

                collab_contattabili = await FunzioniFirebase.getCollaboratoriLocali(locali_prop);
                Funzioni.salvaOggettoMemoria(Funzioni.RUBRICA_PROPRIETARIO_COLLAB, collab_contattabili);

                // Binding follows the segment selected when the downloads finish, so a switch made
                // during loading is respected.
                if (SegmentControl.SelectedSegment == 0)
                    lista_rubrica.ItemsSource = pr_contattabili;
                else
                    lista_rubrica.ItemsSource = collab_contattabili;

            }
            catch(Exception e)
            {
                await DisplayAlert("Errore", "Si è verificato un errore. Controlla la connessione e riprova.", "Indietro");
            }

            try
            {
                await Navigation.PopAllPopupAsync(true);
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Opens a chat with the selected contact, reusing an existing conversation when one
        /// matches.
        /// </summary>
        private async void lista_rubrica_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            // apri chat
            //analizza il tipo di oggetto selezionato
            string IDobj = null;
            // A cleared selection has no contact to open.
            if (e.SelectedItem == null)
                return;
            var AltroUtente = e.SelectedItem;
            var type = AltroUtente.GetType();

            // Items are identified by type name. OggettoUtente supplies IDutente, the other two
            // supply ID, and any other type leaves IDobj null.
            if(type.Name.Equals("OggettoUtente"))
            {
                OggettoUtente ogg = AltroUtente as OggettoUtente;
                IDobj = ogg.IDutente;
            }
            else if (type.Name.Equals("OggettoCollaboratore"))
            {
                OggettoCollaboratore ogg = AltroUtente as OggettoCollaboratore;
                IDobj = ogg.ID;
            }
            else if (type.Name.Equals("OggettoProprietario"))
            {
                OggettoProprietario ogg = AltroUtente as OggettoProprietario;
                IDobj = ogg.ID;
            }

            if (prop_corrente != null)
            {
                // A conversation is matched by Mittente equal to the contact's ID; otherwise a new
                // empty one is created with that ID.
                OggettoConversazione conv = MessagesView.conversazioni.Find(item => item.Mittente.Equals(IDobj));

                if (conv == null)
                    conv = new OggettoConversazione() { Mittente = IDobj };

                // ChatView receives the owner in its owner slot with null for the collaborator,
                // plus the selected contact object.
                await Navigation.PushAsync(new ChatView(conv, prop_corrente, null,AltroUtente));

            }
            else if ( collab_corrente != null)
            {
                OggettoConversazione conv = MessagesView.conversazioni.Find(item => item.Mittente.Equals(IDobj));

                if (conv == null)
                    conv = new OggettoConversazione() { Mittente = IDobj };

                // In the collaborator view the owner slot is null instead.
                await Navigation.PushAsync(new ChatView(conv, null, collab_corrente,AltroUtente));
            }



        }

        private void SegmentControl_ValueChanged(object sender, SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs e)
        {

            // The list is cleared first, so an empty segment shows an empty list rather than the
            // other segment's contacts.
            lista_rubrica.ItemsSource = null;
            switch (SegmentControl.SelectedSegment)
            {

                case 0:
                    if (pr_contattabili.Count == 0)
                        return;

                    lista_rubrica.ItemsSource = pr_contattabili;
                    break;
                case 1:
                    if (collab_contattabili.Count == 0)
                        return;
                    lista_rubrica.ItemsSource = collab_contattabili;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Filters the whole list of the selected segment, not the one currently shown, by
        /// case-insensitive substring of NomeCompleto; for example "ar" matches "Mario". The owner
        /// lists stay empty in the collaborator view, so there the search leaves the list
        /// unchanged.
        /// </summary>
        private void Ricerca_TextChanged(object sender, TextChangedEventArgs e)
        {
            string keyword = Ricerca.Text.ToLower();

            if (SegmentControl.SelectedSegment == 0 && pr_contattabili.Count != 0)
            {

                List<OggettoUtente> listaFinale = pr_contattabili.FindAll(item => item.NomeCompleto.ToLower().Contains(keyword));

                lista_rubrica.ItemsSource = listaFinale;
            }
            else if (SegmentControl.SelectedSegment == 1 && collab_contattabili.Count != 0)
            {
                // An empty keyword matches every name and restores the full list.
                List<OggettoCollaboratore> listaFinale = collab_contattabili.FindAll(item => item.NomeCompleto.ToLower().Contains(keyword));

                lista_rubrica.ItemsSource = listaFinale;
            }
        }
    }
}
