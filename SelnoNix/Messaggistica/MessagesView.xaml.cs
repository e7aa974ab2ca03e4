using Firebase.Database;
using Firebase.Database.Query;
using SelnoNix.Firebase;
using SelnoNix.Oggetti;
using SelnoNix.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelnoNix.Messaggistica
{
    public partial class MessagesView : ContentPage
    {
        /*
         * Lista delle conversazioni
         */
        public static List<OggettoConversazione> conversazioni = new List<OggettoConversazione>();

        /*
         * Contatori
         */
        private bool prima = true;
        private bool handler_attivo = false;
        private OggettoProprietario corr_p = null;
        private OggettoCollaboratore corr_c = null;

        /*
         * Lista di tutti gli utenti per il mapping dell'id
         * con immagine profilo e nome completo
         */
        Dictionary<string, OggettoUtente> tutti_utenti = null;
        List<OggettoCollaboratore> tutti_collab = null;
        List<OggettoProprietario> tutti_prop = null;

        /*
         * Hash Set dei messaggi
         */
        public HashSet<OggettoMessaggio> messaggi = new HashSet<OggettoMessaggio>();

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Al ritorno dalla paginazione dei messaggi.
            // La pagina viene sempre distrutta e ricaricata
            if (!prima)
                controllaMemoria();
            prima = false;
        }

        /*
         * Costruttore della View dei messaggi
         */
        public MessagesView(OggettoProprietario input)
        {
            // The constructor loads the list, so OnAppearing reloads only on every return to this
            // page, after its first appearance.
            corr_p = input;
            InitializeComponent();
            Title = "Messaggi";

            //Barra strumenti
            ToolbarItems.Add(new ToolbarItem("Nuovo", "ic_create.png", async () =>
            {
                //Apertura della rubrica
                await Navigation.PushAsync(new Rubrica(corr_p));
            }, ToolbarItemOrder.Default, 0));


            // The constructor starts the load without waiting, so cached chats can show before the
            // download finishes.
            controllaMemoria();
        }

        public MessagesView(OggettoCollaboratore input)
        {
            corr_c = input;
            InitializeComponent();
            Title = "Messaggi";

            //Barra strumenti
            ToolbarItems.Add(new ToolbarItem("Nuovo", "ic_create.png", async () =>
            {
                //Apertura della rubrica
                await Navigation.PushAsync(new Rubrica(corr_c));
            }, ToolbarItemOrder.Default, 0));


            controllaMemoria();
        }

        /*
         * Inizializza handler dei messaggi da Firebase
         */
        private void InizializzaHandler()
        {

            string id;
            if (corr_p != null)
            {
                id = corr_p.ID;
            }
            else if (corr_c != null)
            {
                id = corr_c.ID;
            }
            else
            {
                // With neither an owner nor a collaborator there is no id to listen on, so no live
                // handler is attached.
                return;
            }
            // One live handler per page: later list rebuilds reuse it.
            if (handler_attivo)
                return;
            handler_attivo = true;
            //Lista di tutti i messaggi di sistema per l'id corrente
            FunzioniFirebase.client.Child("Messaggi")
            .Child(id).AsObservable<object>().AsObservableCollection()
            .CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace || e.Action == NotifyCollectionChangedAction.Reset ||
                e.Action == NotifyCollectionChangedAction.Move)
                {
                    //Carico le nuove conversazioni aggiunte/modificate
                    if (e.NewItems == null || e.NewItems.Count == 0)
                    {
                        return;
                    }
                    foreach (var convnew in e.NewItems)
                    {
                        // Each child node's JSON text is cut at every closing brace, so one piece
                        // is produced per message object; this only yields whole messages while a
                        // message holds no nested object.
                        string[] jsons = (convnew as JObject).ToString().Split('}');
                        foreach(string convnew_i in jsons)
                        {
                            // A piece shorter than ten characters, such as the trailing text after
                            // the last brace, ends the whole handler with return, so any message
                            // pieces after it in the same change are not read.
                            if (convnew_i.Length < 10)
                                return;
                            // The first five characters are dropped, then the text from the first
                            // opening brace on is kept, leaving the message body without its key.
                            string convnew_i_noid = convnew_i.Substring(5);
                            int pos_graf = convnew_i_noid.IndexOf('{');
                            string convnew_i_final = convnew_i_noid.Substring(pos_graf);

                            // Splitting on '}' removed the closing brace, so it is put back before
                            // the last character of the piece so that the JSON parses.
                            OggettoMessaggio om = JsonConvert.DeserializeObject<OggettoMessaggio>(convnew_i_final.Insert(convnew_i_final.Length - 1, "}"));

                            

                            //Se il messaggio è nuovo, salvo
                            if (!messaggi.Contains(om))
                            {
                                // The hash set keeps a message from being added twice when the
                                // live feed repeats messages already loaded from the cache or the
                                // download.
                                messaggi.Add(om);
                                string id_rif = om.Mittente;
                                //Recupero la conversazione corrispondente all'ID e salvo
                                foreach (OggettoConversazione o in conversazioni)
                                {
                                    // A message whose sender matches no conversation is kept in
                                    // the hash set but is shown in no chat.
                                    if (o.Mittente.Equals(id_rif))
                                    {
                                        o.conversazione.Add(om);
                                    }
                                }

                                // The collection callback may run off the UI thread, so the list
                                // binding is done on the main thread.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // Last() throws on an empty conversation, so every
                                    // conversation must hold at least one message here.
                                    List<OggettoConversazione> sort = conversazioni.OrderBy(o => o.conversazione.Last().Data).Reverse().ToList();
                                    lista_messaggi.ItemsSource = sort;
                                });
                            }
                        }
                        
                    }
                }
            };
        }

        /*
         * Workflow per il caricamento dei messaggi
         */
        private async void controllaMemoria()
        {
            //Se in memoria, caricare mostrare subito 
            if (corr_p != null)
                if (Funzioni.isInMemoria(Funzioni.MESSAGGI_PROPRIETARIO))
                {
                    // The cached object is cast with as, so a cache holding another type gives a
                    // null list and the steps that follow fail on it.
                    conversazioni = Funzioni.caricaOggettoMemoria(Funzioni.MESSAGGI_PROPRIETARIO) as List<OggettoConversazione>;
                    //Inizializza la lista
                    inizializzaLista();
                    //Scarica eventuali messaggi nuovi
                }
                else
                    await Navigation.PushPopupAsync(new Popup.Loading_indicator(), true);

            if (corr_c != null)
                if (Funzioni.isInMemoria(Funzioni.MESSAGGI_COLLABORATORE))
                {
                    conversazioni = Funzioni.caricaOggettoMemoria(Funzioni.MESSAGGI_COLLABORATORE) as List<OggettoConversazione>;
                    //Inizializza la lista
                    inizializzaLista();
                    //Scarica eventuali messaggi nuovi
                }
                else
                    await Navigation.PushPopupAsync(new Popup.Loading_indicator(), true);

            // The download always runs, even after a cache hit, so the cached list is replaced by
            // fresh data.
            await scaricaMessaggi();
        }

        /*
         * Inizializza la lista delle chat
         */
        private void inizializzaLista()
        {
            //Salva tutti i messaggi in un hash set
            foreach (OggettoConversazione o in conversazioni)
            {
                foreach (OggettoMessaggio om in o.conversazione)
                {
                    messaggi.Add(om);
                }
            }

            //Effettua l'ordinamento in base all'ultimo messaggio ricevuto e
            //lo inverte, visualizzando le chat più recenti in cima
            List<OggettoConversazione> sort = conversazioni.OrderBy(o => o.conversazione.Last().Data).Reverse().ToList();

            //Bind su ItemSource
            lista_messaggi.ItemsSource = sort;


            // Only the first call attaches the live handler, though the list is built again after
            // each download; the hash set stops repeated adds.
            InizializzaHandler();
        }

        /*
         * Metodo di generale conversazioni ed estrazione dei
         * nomi e immagini profilo
         */
        private async Task scaricaMessaggi()
        {
            //Scarica messaggi per proprietario o collaboratore
            if (corr_p == null)
            {
                //Collaboratore
                // A collaborator's conversations are named only from the owner list, while an
                // owner's come from the collaborators and fall back to the user map.
                Dictionary<string, List<OggettoMessaggio>> d = await FunzioniFirebase.scaricaMessaggi(corr_c.ID);

                if (d.Keys.Count != 0)
                {
                    //Scarico i nomi per proprietari
                    if (tutti_prop == null)
                        tutti_prop = await FunzioniFirebase.scaricaProprietari();

                    //Genera oggetti conversazioni
                    conversazioni = Funzioni.generaConversazioni(d);

                    foreach (OggettoConversazione conv in conversazioni)
                    {
                        // Senders found in neither list keep whatever name and photo
                        // generaConversazioni set.
                        if (tutti_prop.Find(item => item.ID.Equals(conv.Mittente)) != null)
                        {
                            conv.NomeCompleto = tutti_prop.Find(item => item.ID.Equals(conv.Mittente)).NomeCompleto;
                            conv.ImmagineProfilo = tutti_prop.Find(item => item.ID.Equals(conv.Mittente)).ImmagineProfilo;
                        }
                    }
                }
            }
            else
            {
                //Proprietario
                Dictionary<string, List<OggettoMessaggio>> d = await FunzioniFirebase.scaricaMessaggi(corr_p.ID);

                if (d.Keys.Count != 0)
                {
                    //Confronto con tutti i collaboratori
                    if (tutti_collab == null)
                        tutti_collab = await FunzioniFirebase.scaricaCollaboratori();

                    //Mapping con tutti gli id (proprietari, utenti)
                    if (tutti_utenti == null)
                        tutti_utenti = await FunzioniFirebase.getUtenti2Id();

                    conversazioni = Funzioni.generaConversazioni(d);

                    //Mapping per collaboratori
                    foreach (OggettoConversazione conv in conversazioni)
                    {
                        if (tutti_collab.Find(item => item.ID.Equals(conv.Mittente)) != null)
                        {
                            conv.NomeCompleto = tutti_collab.Find(item => item.ID.Equals(conv.Mittente)).NomeCompleto;
                            conv.ImmagineProfilo = tutti_collab.Find(item => item.ID.Equals(conv.Mittente)).ImmagineProfilo;
                        }
                        else if (tutti_utenti.ContainsKey(conv.Mittente))
                        {
                            conv.NomeCompleto = tutti_utenti[conv.Mittente].NomeCompleto;
                            conv.ImmagineProfilo = tutti_utenti[conv.Mittente].ImmagineProfilo;
                        }
                    }
                }
            }


            //Ordina i messaggi per data crescente in ogni conversazione
            foreach (OggettoConversazione o in conversazioni)
            {
                // Sort uses the messages' own ordering, so Last() then gives the newest message
                // only if that ordering goes by date.
                o.conversazione.Sort();
            }


            //In base all'ultimo messaggio ricevuto
            List<OggettoConversazione> sort = conversazioni.OrderBy(o => o.conversazione.Last().Data).Reverse().ToList();


            // The cache keeps the conversations newest first, and the next opening of the page
            // shows that list before downloading.
            if (corr_p != null)
                Funzioni.salvaOggettoMemoria(Funzioni.MESSAGGI_PROPRIETARIO, sort);
            if (corr_c != null)
                Funzioni.salvaOggettoMemoria(Funzioni.MESSAGGI_COLLABORATORE, sort);

            //Rimozione del popup
            try
            {
                // The popup is only pushed when there was no cache, so popping with nothing open
                // can throw; that failure is ignored.
                await this.Navigation.PopAllPopupAsync(true);

            }
            catch (Exception) { }

            //Visualizza la lista
            inizializzaLista();
        }

        /*
         * Evento di aggiornamento delle ricerche nella lista
         */
        void ricerce_aggiornata(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // A null search text throws here, and a conversation with no name throws inside the
            // filter.
            string keyword = Ricerca.Text.ToLower();
            if (conversazioni.Count != 0)
            {
                // The search matches part of the full name, ignoring case; with an empty keyword
                // every conversation matches.
                var result = conversazioni.FindAll(item => item.NomeCompleto.ToLower().Contains(keyword));
                lista_messaggi.ItemsSource = result;
            }
        }

        /*
         * Evento di apertura di una chat
         */
        async void selezione_chat(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
            {
                return;
            }
            // Recupero l' oggetto selezionato
            OggettoConversazione conv = e.SelectedItem as OggettoConversazione;

            // Recupero l'index nella memoria
            int index = conversazioni.IndexOf(conv);
            // Only a conversation still held in the current list is opened, because a new download
            // can have replaced the list with other objects.
            if (index == -1)
            {
                // The edge case
                return;
            }


            // A sender found in no list is passed to the chat as a plain object.
            object utente = new object();

            /*
             * Setting prima volta
             */
            //Controllo se all'id corrispoda un proprietario oppure un collaboratore (id della lista)
            if (tutti_utenti != null && tutti_utenti.ContainsKey(conv.Mittente))
            {
                utente = tutti_utenti[conv.Mittente];
            }
            else if (tutti_collab != null && tutti_collab.Find(lst => lst.ID == conv.Mittente) != null)
            {
                utente = tutti_collab.Find(lst => lst.ID == conv.Mittente);
            }
            else if (tutti_prop != null && tutti_prop.Find(lst => lst.ID == conv.Mittente) != null)
            {
                utente = tutti_prop.Find(lst => lst.ID == conv.Mittente);
            }

            //Apertura della chat
            await Navigation.PushAsync(new ChatView(conv, corr_p, corr_c, utente));
            ((ListView)sender).SelectedItem = null;
        }
    }
}
