/*
 * Chat page between the signed-in owner or collaborator and one other party: it renders stored
 * messages, sends new text or photo messages to Firebase and shows incoming ones live. The
 * constructor fixes PrimaryID for the local user and AltroID for the other party, which every
 * later Firebase path uses, and renders the history before attaching any handler. Outgoing
 * messages go through CaricaMessaggio, which adds them to MessaggiInviati so that its
 * CollectionChanged handler draws the bubble, then writes one copy under each party's node.
 * Incoming ones arrive through a Firebase listener on Messaggi/PrimaryID/AltroID, which drops the
 * user's own and already shown messages and draws the rest on the main thread.
 * ConversazioneCorrente collects the kept messages and is saved to local memory when the page
 * disappears.
 */
using System;
using System.Collections.Generic;
using SelnoNix.Oggetti;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelnoNix.Messaggistica.Celle;
using Firebase.Database;
using Firebase.Database.Query;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using SelnoNix.Utility;
using SelnoNix.Firebase;

namespace SelnoNix.Messaggistica
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatView : ContentPage
    {
        /// <summary>
        /// Messages already placed on screen by this page: the loaded history plus each message
        /// this user sends. The live listener skips any message found here, while incoming live
        /// messages are drawn directly and are not added to it.
        /// </summary>
        private ObservableCollection<OggettoMessaggio> MessaggiInviati;
        /// <summary>
        /// Conversation stored locally on leaving the page; it gains each sent message whose two
        /// uploads both succeeded and each new incoming message.
        /// </summary>
        private OggettoConversazione ConversazioneCorrente;
        /// <summary>
        /// Exactly one of proprietario or collaboratore is expected, and it decides PrimaryID.
        /// conversazione may be null when a new chat is started; an empty one with the other party
        /// is then made for it. AltroUtente is the other party.
        /// </summary>
        public ChatView(OggettoConversazione conversazione, OggettoProprietario proprietario, OggettoCollaboratore collaboratore, object AltroUtente)
        {
            ConversazioneCorrente = conversazione;
            MessaggiInviati = new ObservableCollection<OggettoMessaggio>();
            InitializeComponent();
            // Starts empty, so the branches with no stored conversation render no history.
            List<ContentView> messaggiChat = new List<ContentView>();

            //Caso proprietario che fa parte di un inserzione con conversazioni
            if (proprietario != null && conversazione != null)
            {
                messaggiChat = MessageFactory.GeneraMessaggi(conversazione, proprietario);
                ProprietarioCorrente = proprietario;
                PrimaryID = proprietario.ID;
                // Called after ProprietarioCorrente is assigned, because DeterminaUtente chooses
                // which other-party types to accept by checking which current-user field is set.
                DeterminaUtente(AltroUtente);
            }
            //Caso proprietario che manda un messaggio
            else if (proprietario != null)
            {
                ProprietarioCorrente = proprietario;
                PrimaryID = proprietario.ID;
                DeterminaUtente(AltroUtente);
            }
            //Caso collaboratore che è in una conversazione
            else if (collaboratore != null && conversazione != null)
            {
                messaggiChat = MessageFactory.GeneraMessaggi(conversazione, collaboratore);
                CollaboratoreCorrente = collaboratore;
                PrimaryID = collaboratore.ID;
                DeterminaUtente(AltroUtente);
            }
            //Caso collaboratore che deve mandare un messaggio
            else if (collaboratore != null)
            {
                CollaboratoreCorrente = collaboratore;
                PrimaryID = collaboratore.ID;
                DeterminaUtente(AltroUtente);
            }
            // Runs after DeterminaUtente so the new conversation records the other party's ID as
            // Mittente; if no branch above matched, AltroID is still null here.
            if (ConversazioneCorrente == null)
                ConversazioneCorrente = new OggettoConversazione() { Mittente = AltroID };
            // History is drawn once from the prebuilt cells and then copied into MessaggiInviati
            // before InizializzaHandlerObservable attaches its handler, so these adds draw
            // nothing; attaching the handler first would show every stored message twice.
            if (conversazione != null)
            {
                foreach (var celle in messaggiChat)
                    listaChat.Children.Add(celle);

                foreach (OggettoMessaggio messaggio in conversazione.conversazione)
                    MessaggiInviati.Add(messaggio);
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                TestoMessaggio.Keyboard = Keyboard.Create(KeyboardFlags.None);
                DependencyService.Get<SelnoNix.Utility.IKeyBoardHeight>().ApparizioneTastiera(ToolbarInvio);
            }
            // The listener path needs both PrimaryID and AltroID, so it is subscribed only after
            // the branches above have set them.
            aggiungiOsservatoreMessaggi();
            InizializzaHandlerObservable();
            InizializzaHandlerFotoCamera();
        }

        private void aggiungiOsservatoreMessaggi()
        {
            try
            {
                // Listens to the current user's copy of this conversation, which the other party
                // fills through the secondary write in their CaricaMessaggio. The user's own
                // messages also arrive here through the primary write and are filtered out below
                // by Mittente.
                FunzioniFirebase.client.Child("Messaggi").Child(PrimaryID).Child(AltroID).AsObservable<OggettoMessaggio>().AsObservableCollection().CollectionChanged += (sender, e) =>
                {
                    // Remove is ignored; the other four actions are all treated as bringing
                    // NewItems.
                    if (e.Action == NotifyCollectionChangedAction.Replace || e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Reset || e.Action == NotifyCollectionChangedAction.Move)
                    {
                        if (e.NewItems.Count != 0)
                        {
                            foreach (var item in e.NewItems)
                            {
                                // The check below uses return, which ends handling of the whole
                                // notification, so items after a skipped one in the same NewItems
                                // batch are not examined.
                                OggettoMessaggio mex = item as OggettoMessaggio;
                                //Prevengo l'add dei miei messaggi e di quelli già mostrati
                                if (MessaggiInviati.Contains(mex) || mex.Mittente.Equals(PrimaryID))
                                    return;
                                // The list page's handler may already have put the message in the
                                // same conversation object, so it is recorded only when missing.
                                if (!ConversazioneCorrente.conversazione.Contains(mex))
                                    ConversazioneCorrente.conversazione.Add(mex);
                                // The cell is built here, but it is attached to listaChat inside
                                // BeginInvokeOnMainThread, since layout changes belong on the UI
                                // thread.
                                ContentView contenuto_messaggio = MessageFactory.GeneraMessaggioEntrante(mex);
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    listaChat.Children.Add(contenuto_messaggio);
                                    scroll.ScrollToAsync(listaChat, ScrollToPosition.End, false);
                                });
                            }
                        }
                    }
                };
            }
            catch (Exception excep)
            {
                // The try covers only setting up the subscription; exceptions thrown later inside
                // the handler are not caught here. The alert is not awaited.
                Application.Current.MainPage.DisplayAlert("Errore", "Non è stato possibile ricevere i nuovi messaggi. Controlla la connessione e riapri la chat.", "OK");
            }
        }

        /// <summary>
        /// Sets Title and AltroID from the other party, matched by the simple name of its runtime
        /// type. An owner can talk with an OggettoUtente, whose ID comes from IDutente, or with an
        /// OggettoCollaboratore; a collaborator only with an OggettoProprietario. Any other type
        /// leaves both untouched, errors inside a branch are swallowed by the empty catch blocks,
        /// and altro must not be null because GetType is called on it.
        /// </summary>
        private void DeterminaUtente(object altro)
        {
            Type type = altro.GetType();
            if (ProprietarioCorrente != null)
            {

                if (type.Name.Equals("OggettoUtente"))
                {
                    try
                    {
                        OggettoUtente personaltro = altro as OggettoUtente;
                        Title = personaltro.NomeCompleto;
                        AltroID = personaltro.IDutente;
                    }
                    catch (Exception excep)
                    {
                    }
                }
                else if (type.Name.Equals("OggettoCollaboratore"))
                {
                    try
                    {
                        OggettoCollaboratore personaltro = altro as OggettoCollaboratore;
                        Title = personaltro.NomeCompleto;
                        AltroID = personaltro.ID;
                    }
                    catch (Exception excep)
                    {
                    }
                }
            }

            else if (CollaboratoreCorrente != null)
            {
                if (type.Name.Equals("OggettoProprietario"))
                {
                    try
                    {
                        OggettoProprietario personaltro = altro as OggettoProprietario;
                        // The title joins the two name parts with one space, e.g. "Anna" and
                        // "Rossi" give "Anna Rossi".
                        Title = personaltro.Nome + " " + personaltro.Cognome;
                        AltroID = personaltro.ID;
                    }
                    catch (Exception excep)
                    {
                    }
                }
            }
        }

        private OggettoProprietario ProprietarioCorrente;
        private OggettoCollaboratore CollaboratoreCorrente;
        /// <summary>
        /// ID of the local user: sender of outgoing messages and first key of the listened node.
        /// </summary>
        private string PrimaryID;
        /// <summary>
        /// ID of the other party and second key of the listened node; null if DeterminaUtente
        /// matched no type.
        /// </summary>
        private string AltroID;

        /// <summary>
        /// Attaches a tap handler to BottoneImmagine that lets the user pick a photo from the
        /// camera or the library, uploads it and sends a message holding its URL.
        /// </summary>
        private void InizializzaHandlerFotoCamera()
        {
            TapGestureRecognizer fotoTap = new TapGestureRecognizer();
            fotoTap.Tapped += async (sender, e) =>
            {
                string action = await DisplayActionSheet("Aggiungi un Immagine: Seleziona una fonte.", "Indietro", null, new string[] { "Camera", "Libreria" });
                MediaFile immagine = null;
                // Any other answer, such as the back button, leaves immagine null, and nothing
                // further happens.
                if (action.Equals("Camera"))
                {
                    immagine = await Funzioni.apriFotocamera("IMG");
                }
                else if (action.Equals("Libreria"))
                {
                    immagine = await Funzioni.apriGalleria();
                }
                if (immagine != null)
                {
                    string url = null;
                    try
                    {
                        var streamimage = immagine.GetStream();
                        // Photos are stored per sender under a fresh upper-case GUID, e.g.
                        // Chat/Foto/P1/<GUID>, so separate uploads do not share a name.
                        string path = "Chat/Foto/" + (ProprietarioCorrente != null ? ProprietarioCorrente.ID : CollaboratoreCorrente.ID) + "/" + Guid.NewGuid().ToString().ToUpper();
                        url = await FunzioniFirebase.caricaImmagine(path, streamimage);
                    }
                    catch (Exception excep)
                    {
                        // A failed upload leaves url null, so after this alert no message is sent.
                        await Application.Current.MainPage.DisplayAlert("Errore File", "C'e' un problema con la foto che stai provando a caricare. Riprova con un altra foto.", "OK");
                    }

                    if (url != null)
                    {
                        OggettoMessaggio MessaggioDaInviare = new OggettoMessaggio();
                        // Image messages carry the fixed text "Immagine" and the URL in Immagine;
                        // as with text messages, Data comes from FunzioniFirebase.getData.
                        MessaggioDaInviare.Tipo = "Immagine";
                        MessaggioDaInviare.Testo = "Immagine";
                        MessaggioDaInviare.Immagine = url;
                        MessaggioDaInviare.Data = await FunzioniFirebase.getData();
                        MessaggioDaInviare.Mittente = ProprietarioCorrente != null ? ProprietarioCorrente.ID : CollaboratoreCorrente.ID;
                        await CaricaMessaggio(MessaggioDaInviare);
                    }

                }
            };
            BottoneImmagine.GestureRecognizers.Add(fotoTap);
        }

        /// <summary>
        /// Draws each message added to MessaggiInviati. Only Add is handled, and after the
        /// constructor the shown code adds only in CaricaMessaggio.
        /// </summary>
        private void InizializzaHandlerObservable()
        {
            MessaggiInviati.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count != 0)
                {
                    foreach (OggettoMessaggio newitem in e.NewItems)
                    {
                        ContentView contenuto_messaggio;
                        // With owner P1, a message whose Mittente is P1 gets the outgoing cell,
                        // while one from U7 gets the incoming cell.
                        if ((ProprietarioCorrente != null && newitem.Mittente.Equals(ProprietarioCorrente.ID)) || (CollaboratoreCorrente != null && newitem.Mittente.Equals(CollaboratoreCorrente.ID)))
                        {
                            contenuto_messaggio = MessageFactory.GeneraMessaggioUscente(newitem);
                        }
                        else
                        {
                            contenuto_messaggio = MessageFactory.GeneraMessaggioEntrante(newitem);
                        }
                        listaChat.Children.Add(contenuto_messaggio);
                        scroll.ScrollToAsync(listaChat, ScrollToPosition.End, false);
                    }
                }
            };
        }

        /// <summary>
        /// Scrolls to the newest message when the text entry gains focus and hides the photo button
        /// while typing; Entry_Unfocused shows it again.
        /// </summary>
        private void Entry_Focused(object sender, FocusEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                scroll.ScrollToAsync(listaChat, ScrollToPosition.End, false);
            });
            BottoneImmagine.IsVisible = false;
        }

        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            BottoneImmagine.IsVisible = true;
        }

        private async void InviaMessaggio(object sender, EventArgs e)
        {
            // Blank or whitespace-only input is ignored: nothing is uploaded and the entry keeps
            // its content.
            if (string.IsNullOrWhiteSpace(TestoMessaggio.Text))
                return;
            OggettoMessaggio MessaggioDaInviare = new OggettoMessaggio();
            MessaggioDaInviare.Tipo = "Testo";
            MessaggioDaInviare.Testo = TestoMessaggio.Text;
            MessaggioDaInviare.Data = await FunzioniFirebase.getData();
            if (ProprietarioCorrente != null)
            {
                MessaggioDaInviare.Mittente = ProprietarioCorrente.ID;
            }
            else
            {
                MessaggioDaInviare.Mittente = CollaboratoreCorrente.ID;
            }
            await CaricaMessaggio(MessaggioDaInviare);
        }

        /// <summary>
        /// Shows the message at once, then writes it twice to Firebase, and records it in
        /// ConversazioneCorrente only if both writes returned a non-null result.
        /// </summary>
        private async Task CaricaMessaggio(OggettoMessaggio da_inviare)
        {
            // The entry text is hidden while the uploads run and is cleared and set back to black
            // at the end; for a photo message this also clears any draft typed in the entry.
            TestoMessaggio.TextColor = Color.Transparent;
            // Adding here fires the MessaggiInviati handler, so the bubble appears before the
            // upload finishes and stays even if the upload fails; it also makes the live listener
            // skip this message when it comes back.
            MessaggiInviati.Add(da_inviare);
            //Nel caso che l'utente sia il proprietario
            string primario_path, secondario_path;
            if (ProprietarioCorrente != null)
            {
                // Each side gets its own copy under its own GUID key. For owner P1 and other party
                // U7 these are Messaggi/P1/U7/<guid1> for this user and Messaggi/U7/P1/<guid2>,
                // the node the other party listens to.
                primario_path = "Messaggi/" + ProprietarioCorrente.ID + "/" + AltroID + "/" + Guid.NewGuid().ToString().ToUpper();
                secondario_path = "Messaggi/" + AltroID + "/" + ProprietarioCorrente.ID + "/" + Guid.NewGuid().ToString().ToUpper();
            }
            else
            {
                primario_path = "Messaggi/" + CollaboratoreCorrente.ID + "/" + AltroID + "/" + Guid.NewGuid().ToString().ToUpper();
                secondario_path = "Messaggi/" + AltroID + "/" + CollaboratoreCorrente.ID + "/" + Guid.NewGuid().ToString().ToUpper();
            }
            object primario_caricato = await FunzioniFirebase.caricaOggettoFirebase(primario_path, da_inviare);
            // The writes run one after the other; if the first succeeds and the second fails, the
            // first copy stays in Firebase.
            object secondario_caricato = await FunzioniFirebase.caricaOggettoFirebase(secondario_path, da_inviare);
            if (primario_caricato == null || secondario_caricato == null)
            {
                // On failure the message stays drawn but is not added to ConversazioneCorrente, so
                // it is not saved locally when the page disappears.
                await Application.Current.MainPage.DisplayAlert("Errore", "Non è stato possibile inviare il messaggio. Controlla la connessione o riprova più tardi", "OK");
            }
            else
                ConversazioneCorrente.conversazione.Add(da_inviare);
            TestoMessaggio.Text = string.Empty;
            TestoMessaggio.TextColor = Color.Black;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Saves the conversation locally each time the page leaves the screen, including
            // messages received live while it was open; a new chat left empty is not kept.
            if (ConversazioneCorrente.conversazione.Count != 0)
                Memoria.aggiornaOggettoMemoria(ConversazioneCorrente);
        }
    }
}
