/*
 * Drives a simulated phone (Telefono) through the messaging screens and checks both what they show
 * and what they write to the in-memory database. Telefono() builds the seed each test starts from,
 * clears the static MessagesView.conversazioni cache and starts the app. Messaggi then signs in as
 * the owner or the collaborator and opens the conversation list. Arriva and Scrivi inject messages
 * from outside the app, Copie reads back one side's stored copy of a conversation, and Ascolti
 * counts live listeners through reflection. Each test disposes its phone in a using block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Firebase.Database;
using Newtonsoft.Json.Linq;
using SelnoNix.Firebase;
using SelnoNix.Messaggistica;
using SelnoNix.Oggetti;
using SelnoNix.Proprietario.Menu;
using SelnoNix.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SelnoNix.Tests
{
    public class MessaggiTests
    {
        /// <summary>
        /// These IDs are both the signed-in role and the first key under Messaggi. Messaggi takes
        /// the owner's path only for OWN1; any other value goes the collaborator's way.
        /// </summary>
        const string Proprietario = "OWN1", Collaboratore = "COL1";

        /// <summary>
        /// Builds one stored message in the shape the app reads: text, sender ID, type Testo, and
        /// Data in Unix seconds, which the list test formats with FromUnixTimeSeconds.
        /// </summary>
        static JObject Messaggio(string mittente, long data, string testo = "Ciao") =>
            new JObject { ["Testo"] = testo, ["Mittente"] = mittente, ["Tipo"] = "Testo", ["Data"] = data };

        // The base seed plus a second PR (U2), a second collaborator (COL2), an owner of no venue of
        // COL1 (OWN2) and conversations for both roles; U1's messages are stored newest first.
        static Telefono Telefono()
        {
            // The seed is extended through indexers, so parents such as Pr/LOC1 and
            // CollaboratoriLocali/LOC1 must already exist in the base seed, or these assignments
            // throw.
            JObject db = JObject.Parse(Dati.Base());
            db["Utenti"]["U2"] = JObject.FromObject(new { Nome = "Dario", Cognome = "Verdi", Email = "d@x.it", ImmagineProfilo = "https://img.example/u2.jpg", Compleanno = 946684800, isPR = true });
            db["Pr"]["LOC1"]["U2"] = "E5F6";
            db["Collaboratori"]["COL2"] = JObject.FromObject(new { Nome = "Elio", Cognome = "Gialli", ImmagineProfilo = "https://img.example/elio.jpg", ID = "COL2" });
            db["CollaboratoriLocali"]["LOC1"]["COL2"] = "G7H8";
            db["Proprietari"]["OWN2"] = JObject.FromObject(new { Nome = "Franca", Cognome = "Blu", ImmagineProfilo = "https://img.example/franca.jpg", ID = "OWN2" });
            // Messages live under Messaggi/{copy owner}/{partner}/{key}, and each side keeps its
            // own copy, which is why m3 and m4 mirror each other. Under OWN1/U1, m1 is newer than
            // m2 yet is stored first. OWN2 appears only in COL1's copy, which gives the
            // collaborator a partner that owns none of its venues.
            db["Messaggi"] = new JObject
            {
                ["OWN1"] = new JObject
                {
                    ["U1"] = new JObject { ["m1"] = Messaggio("U1", 1767250000, "Nuovo"), ["m2"] = Messaggio("U1", 1767200000) },
                    ["COL1"] = new JObject { ["m3"] = Messaggio("COL1", 1767200100, "Turno ok?") }
                },
                ["COL1"] = new JObject
                {
                    ["OWN1"] = new JObject { ["m4"] = Messaggio("COL1", 1767200100, "Turno ok?") },
                    ["OWN2"] = new JObject { ["m5"] = Messaggio("OWN2", 1767100000, "Salve") }
                }
            };
            // The conversation cache is static. Resetting it here keeps a previous test's
            // conversations out of this test's list.
            MessagesView.conversazioni = new List<OggettoConversazione>();
            var telefono = new Telefono(db.ToString(), Dati.Proprietario, Dati.Collaboratore);
            telefono.Avvia();
            return telefono;
        }

        // Signs in and opens the conversation list: the owner from the menu, the collaborator from
        // the button of the main page.
        static string Messaggi(Telefono telefono, string chi)
        {
            // The owner reaches the list through row 4 of the side menu and the collaborator
            // through a button on its main page. Both branches return the screen dump after the
            // last step.
            if (chi == Proprietario)
            {
                telefono.Accedi("ada@club.it", "password1");
                return telefono.Esegui("menu", "select listView 4");
            }
            telefono.Accedi("bea@club.it", "password2");
            return telefono.Esegui("tap Messaggi");
        }

        /// <summary>
        /// Writes through the app's static Firebase client, as if the other device had sent the
        /// message. Wait blocks until the put completes, so the next screen read can see it.
        /// </summary>
        static void Arriva(string percorso, JObject messaggio) =>
            FunzioniFirebase.client.Child("Messaggi/" + percorso).PutAsync(messaggio).Wait();

        /// <summary>
        /// Returns every message in one side's copy; for example, Copie(t, "OWN1", "U1") gives m1
        /// and m2 before any send. It throws if the conversation node is missing.
        /// </summary>
        static List<JObject> Copie(Telefono telefono, string da, string a) =>
            ((JObject)telefono.Database["Messaggi"][da][a]).Properties().Select(p => (JObject)p.Value).ToList();

        /// <summary>
        /// For the owner, U1 (1767250000) is newer than COL1 (1767200100). For the collaborator,
        /// OWN1 (1767200100) is newer than OWN2 (1767100000). A later message (1767900000) from the
        /// second-row partner must then move that partner to the top.
        /// </summary>
        [Theory]
        [InlineData(Proprietario, "Carlo Bianchi", "Bea Neri", "https://img.example/u1.jpg", "COL1", "bea")]
        [InlineData(Collaboratore, "Ada Rossi", "Franca Blu", "https://img.example/ada.jpg", "OWN2", "fra")]
        public void LaListaMostraLeConversazioniPiuRecentiPrimaECercaEAggiorna(string chi, string primo, string secondo, string foto, string altro, string cerca)
        {
            using (var telefono = Telefono())
            {
                string schermo = Messaggi(telefono, chi);
                // A regex is used here, so the brackets around row indexes are escaped; the
                // Contains checks below match them literally.
                Assert.Matches($"lista_messaggi: ListView 2 rows\n     \\[0\\] {primo} .*\n     \\[1\\] {secondo} ", schermo);
                // The first row's item must carry that partner's profile image from the seed,
                // which the text dump does not show.
                var righe = telefono.Vista<ListView>("lista_messaggi").ItemsSource.Cast<OggettoConversazione>().ToList();
                Assert.Equal(foto, righe[0].ImmagineProfilo);

                // Search matches partner names regardless of case, so "bea" or "fra" leaves only
                // the second row. The empty search that follows restores both rows before the
                // order check.
                schermo = telefono.Esegui("type Ricerca " + cerca);
                Assert.Contains($"lista_messaggi: ListView 1 rows\n     [0] {secondo}", schermo);
                telefono.Esegui("type Ricerca ");

                // The new message lands in the signed-in user's own copy. The open list must
                // re-sort without being reopened, so the two rows swap.
                Arriva($"{chi}/{altro}/nuovo", Messaggio(altro, 1767900000, "Ci sei?"));
                schermo = telefono.Esegui("screen");
                Assert.Matches($"lista_messaggi: ListView 2 rows\n     \\[0\\] {secondo} .*\n     \\[1\\] {primo} ", schermo);
                Assert.Null(DeviceScreen.LastError);
            }
        }

        // The live feeds the app holds open on a path of the database.
        static int Ascolti(string percorso) =>
            ((System.Collections.IEnumerable)typeof(FirebaseClient).Assembly.GetType("Firebase.Database.Albero").GetField("Osservatori", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
            .Cast<object>().Count(o => string.Join("/", (string[])o.GetType().GetField("Percorso", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o)) == percorso);

        // The list listens to its feed once, also when it is shown again after a chat.
        [Fact]
        public void LaListaAscoltaIMessaggiUnaVoltaSola()
        {
            using (var telefono = Telefono())
            {
                telefono.Accedi("ada@club.it", "password1");
                // The count is taken after sign-in, so listeners opened by other screens form the
                // baseline. Opening the list adds exactly one, and coming back from a chat must
                // not add a second.
                int prima = Ascolti("Messaggi/OWN1");
                telefono.Esegui("menu", "select listView 4");
                Assert.Equal(prima + 1, Ascolti("Messaggi/OWN1"));
                telefono.Esegui("select lista_messaggi 0", "back");
                Assert.Equal(prima + 1, Ascolti("Messaggi/OWN1"));
            }
        }

        // Each row shows under the name the newest message (U1's is stored first) and its time.
        [Fact]
        public void LaListaMostraLUltimoMessaggioELaSuaOra()
        {
            using (var telefono = Telefono())
            {
                // Formats the time as the row does (local time, short day name, hours:minutes), so
                // the check holds in any time zone.
                string ora(long data) => System.DateTimeOffset.FromUnixTimeSeconds(data).ToLocalTime().ToString("ddd HH:mm");
                // U1's newest message is m1 ("Nuovo") even though m2 is older; COL1's only message
                // is m3.
                Assert.Contains($"[0] Carlo Bianchi | Nuovo | {ora(1767250000)}\n     [1] Bea Neri | Turno ok? | {ora(1767200100)}\n",
                    Messaggi(telefono, Proprietario));
            }
        }

        /// <summary>
        /// For the collaborator, row 1 is OWN2, the older conversation. Here ultimo is the
        /// partner's newest message.
        /// </summary>
        [Theory]
        [InlineData(Proprietario, 0, "U1", "Carlo Bianchi", "Nuovo")]
        [InlineData(Proprietario, 1, "COL1", "Bea Neri", "Turno ok?")]
        [InlineData(Collaboratore, 1, "OWN2", "Franca Blu", "Salve")]
        public void UnaConversazioneApertaMostraLaStoriaERisponde(string chi, int riga, string altro, string nome, string ultimo)
        {
            using (var telefono = Telefono())
            {
                Messaggi(telefono, chi);
                string schermo = telefono.Esegui("select lista_messaggi " + riga);
                Assert.Equal(nome, telefono.Pagina.Title);
                // Cutting the dump at the toolbar keeps only the history, so EndsWith checks the
                // last bubble.
                Assert.EndsWith($"LabelTesto: Label \"{ultimo}\"", schermo.Split("\n  ToolbarInvio")[0]);

                // Sending clears the entry and writes the message into both copies, chi/altro and
                // altro/chi, each with chi as sender.
                schermo = telefono.Esegui("type TestoMessaggio A stasera", "tap Invia");
                Assert.Contains("LabelTesto: Label \"A stasera\"", schermo);
                Assert.Contains("TestoMessaggio: Entry \"\"", schermo);
                foreach (var (da, a) in new[] { (chi, altro), (altro, chi) })
                {
                    JObject copia = Copie(telefono, da, a).Single(m => (string)m["Testo"] == "A stasera");
                    Assert.Equal(chi, (string)copia["Mittente"]);
                    Assert.Equal("Testo", (string)copia["Tipo"]);
                }

                // A reply written into the user's own copy must show up in the chat that is
                // already open.
                Arriva($"{chi}/{altro}/risposta", Messaggio(altro, 1767900000, "Perfetto"));
                Assert.Contains("LabelTesto: Label \"Perfetto\"", telefono.Esegui("screen"));
            }
        }

        // Another phone's message reaches this one as another program's write to database.json.
        [Fact]
        public void UnMessaggioScrittoNelDatabaseDaUnAltroProgrammaArrivaNellaChatAperta()
        {
            using (var telefono = Telefono())
            {
                Messaggi(telefono, Proprietario);
                telefono.Esegui("select lista_messaggi 0");
                // Unlike Arriva, this delivery is not awaited, so the screen is polled for up to
                // 5000 ms instead of being read once.
                telefono.Scrivi("Messaggi/OWN1/U1/esterno", Messaggio("U1", 1767900000, "Da fuori"));
                Assert.True(SpinWait.SpinUntil(() => telefono.Esegui("screen").Contains("LabelTesto: Label \"Da fuori\""), 5000));
            }
        }

        [Fact]
        public void LaRubricaDelProprietarioApreUnaNuovaChatEIlRitornoAllaListaRegge()
        {
            using (var telefono = Telefono())
            {
                Messaggi(telefono, Proprietario);
                string schermo = telefono.Esegui("tap Nuovo");
                // The address book opens on the PRs of the owner's venue (U1 and U2 under
                // Pr/LOC1). Segment 1 shows COL1 and COL2, and a search narrows that segment to
                // one row.
                Assert.Contains("lista_rubrica: ListView 2 rows\n     [0] Carlo | Bianchi\n     [1] Dario | Verdi", schermo);
                Assert.Contains("[0] Bea | Neri\n     [1] Elio | Gialli", telefono.Esegui("segment SegmentControl 1"));
                Assert.Contains("ListView 1 rows\n     [0] Elio | Gialli", telefono.Esegui("type Ricerca eli"));
                // Clearing the search and returning to segment 0 puts U2 back on row 1 for the
                // next select.
                telefono.Esegui("type Ricerca ", "segment SegmentControl 0");

                // A new chat left without writing, then one with a message.
                telefono.Esegui("select lista_rubrica 1");
                Assert.Equal("Dario Verdi", telefono.Pagina.Title);
                // Two backs leave the empty chat and then the address book. A chat with no
                // messages must not break the list, which keeps its two rows.
                schermo = telefono.Esegui("back", "back");
                Assert.Null(DeviceScreen.LastError);
                Assert.Contains("lista_messaggi: ListView 2 rows", schermo);

                telefono.Esegui("tap Nuovo", "select lista_rubrica 1", "type TestoMessaggio Benvenuto", "tap Invia");
                // The first message to U2 creates both copies, and each holds only that message.
                Assert.Equal("OWN1", (string)Copie(telefono, "U2", "OWN1").Single()["Mittente"]);
                Assert.Equal("Benvenuto", (string)Copie(telefono, "OWN1", "U2").Single()["Testo"]);
                // Back in the address book, another chat is opened and left: the cache is updated again.
                telefono.Esegui("back", "select lista_rubrica 0");
                Assert.Equal("Carlo Bianchi", telefono.Pagina.Title);
                schermo = telefono.Esegui("back", "back");
                Assert.Null(DeviceScreen.LastError);
                // U2's conversation is the newest, so it tops the three rows, and the static cache
                // now includes it as well.
                Assert.Contains("lista_messaggi: ListView 3 rows\n     [0] Dario Verdi", schermo);
                Assert.Contains(MessagesView.conversazioni, c => c.Mittente == "U2");
            }
        }

        [Fact]
        public void LaRubricaDelCollaboratoreMostraIProprietariDeiSuoiLocali()
        {
            using (var telefono = Telefono())
            {
                Messaggi(telefono, Collaboratore);
                string schermo = telefono.Esegui("tap Nuovo");
                // The collaborator's address book lists only owners of its venues, so OWN2 is
                // absent and there is no segment control. Opening OWN1 lands in the existing chat
                // with its history.
                Assert.Contains("lista_rubrica: ListView 1 rows\n     [0] Ada | Rossi", schermo);
                Assert.DoesNotContain("SegmentControl", schermo);
                schermo = telefono.Esegui("select lista_rubrica 0");
                Assert.Equal("Ada Rossi", telefono.Pagina.Title);
                Assert.Contains("LabelTesto: Label \"Turno ok?\"", schermo);
                // Opened again, from the cached list, each owner is still there once.
                Assert.Contains("lista_rubrica: ListView 1 rows\n", telefono.Esegui("back", "back", "tap Nuovo"));
            }
        }

        /// <summary>
        /// Row 0 is U1 for the owner and OWN1 for the collaborator. Foto prepares a gallery image
        /// before the app starts using it.
        /// </summary>
        [Theory]
        [InlineData(Proprietario, 0, "U1")]
        [InlineData(Collaboratore, 0, "OWN1")]
        public void UnaFotoDellaGalleriaVieneCaricataEInviataInEntrambeLeCopie(string chi, int riga, string altro)
        {
            using (var telefono = Telefono())
            {
                telefono.Foto();
                Messaggi(telefono, chi);
                telefono.Esegui("select lista_messaggi " + riga, "tap BottoneImmagine");
                Assert.Equal(new[] { "Camera", "Libreria", "Indietro" }, DeviceScreen.LastDialog.Buttons);
                telefono.Esegui("answer Libreria");

                // Picking Libreria must save exactly one file under storage/Chat/Foto/{chi}. Its
                // absolute file URI is what both copies must carry in Immagine.
                string file = Directory.GetFiles(telefono.Percorso(Path.Combine("storage", "Chat", "Foto", chi))).Single();
                string url = new System.Uri(file).AbsoluteUri;
                foreach (var (da, a) in new[] { (chi, altro), (altro, chi) })
                {
                    JObject copia = Copie(telefono, da, a).Single(m => (string)m["Tipo"] == "Immagine");
                    Assert.Equal(url, (string)copia["Immagine"]);
                    Assert.Equal(chi, (string)copia["Mittente"]);
                }
                Assert.Contains("ImmagineInviata: CachedImage " + url, telefono.Esegui("screen"));

                // Tapping the sent image opens a viewer page titled Immagine.
                telefono.Esegui("tap ImmagineInviata");
                Assert.Equal("Immagine", telefono.Pagina.Title);
            }
        }

        [Fact]
        public void UnMessaggioArrivatoDopoLAperturaDelMenuMostraIlSegnoSuMessaggi()
        {
            using (var telefono = Telefono())
            {
                telefono.Accedi("ada@club.it", "password1");
                telefono.Esegui("menu");
                // listaMenu is static, so the flag on row 4 is read directly. It stays down until
                // a message arrives while the menu is open.
                Assert.False(MasterPage.listaMenu[4].NuovaNotifica);

                Arriva("OWN1/U1/nuovo", Messaggio("U1", 1767900000));
                telefono.Esegui("screen");
                Assert.Equal("Messaggi", MasterPage.listaMenu[4].Title);
                Assert.True(MasterPage.listaMenu[4].NuovaNotifica);

                telefono.Esegui("select listView 4");
                // Opening the conversation list clears the flag again.
                Assert.False(MasterPage.listaMenu[4].NuovaNotifica);
            }
        }

        // generaConversazioni makes one conversation per partner; Memoria replaces the cached one
        // with the same partner and adds one with a new partner.
        [Theory]
        [InlineData("U1", 2, 2)]
        [InlineData("U2", 3, 1)]
        public void LeConversazioniSonoRaggruppatePerInterlocutoreESostituiteInMemoria(string altro, int quante, int messaggi)
        {
            // For U1 the cached conversation is replaced, so the count stays 2 and the new one
            // holds 2 messages. For U2 a conversation is added, giving 3, with 1 message.
            // Take(messaggi) picks how many of Data 3 and 4 go in.
            using (var telefono = Telefono())
            {
                var mex = new Dictionary<string, List<OggettoMessaggio>>
                {
                    ["U1"] = new List<OggettoMessaggio> { new OggettoMessaggio { Mittente = "U1", Testo = "a", Tipo = "Testo", Data = 2 } },
                    ["COL1"] = new List<OggettoMessaggio> { new OggettoMessaggio { Mittente = "COL1", Testo = "b", Tipo = "Testo", Data = 1 } }
                };
                // The order follows the dictionary's insertion order, U1 then COL1. Each
                // conversation holds the very list from mex, not a copy.
                List<OggettoConversazione> conversazioni = Funzioni.generaConversazioni(mex);
                Assert.Equal(new[] { "U1", "COL1" }, conversazioni.Select(c => c.Mittente));
                Assert.Same(mex["U1"], conversazioni[0].conversazione);

                // Seeds the owner's cache so aggiornaOggettoMemoria has something to replace or
                // extend.
                Funzioni.salvaOggettoMemoria(Funzioni.MESSAGGI_PROPRIETARIO, conversazioni);
                var nuova = new OggettoConversazione { Mittente = altro };
                nuova.conversazione.AddRange(new[] { 3, 4 }.Take(messaggi).Select(d => new OggettoMessaggio { Mittente = altro, Testo = "c", Tipo = "Testo", Data = d }));
                Memoria.aggiornaOggettoMemoria(nuova);
                var memoria = (List<OggettoConversazione>)Funzioni.caricaOggettoMemoria(Funzioni.MESSAGGI_PROPRIETARIO);
                Assert.Equal(quante, memoria.Count);
                // Same checks that the object passed in is the one stored, not a copy.
                Assert.Same(nuova, memoria.Single(c => c.Mittente == altro));
            }
        }
    }
}
