// The owner's events (JOBS.md J7, J14-J19): home list, create, edit, delete, event page,
// participants, statistics.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SelnoNix.Oggetti;
using SelnoNix.Proprietario.Eventi;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SelnoNix.Tests
{
    /// <summary>
    /// Each test builds its own signed-in phone through Accesso and drives the owner's screens with
    /// text commands. Most checks run against the screen text that Esegui returns, against named
    /// views, or against the Database after the action.
    /// </summary>
    public class EventiTests
    {
        /// <summary>
        /// Sets the start day 30 days ahead so that a new event always starts well after now. The
        /// value is fixed when the class loads, so every test in a run types the same date in the
        /// yyyy-MM-dd form the date command reads.
        /// </summary>
        static readonly string Giorno = DateTime.Today.AddDays(30).ToString("yyyy-MM-dd");
        /// <summary>
        /// Sets the end day to the day after Giorno. An end at 04:00 on Dopo therefore falls six
        /// hours after the 22:00 start on Giorno and passes the end-after-start check.
        /// </summary>
        static readonly string Dopo = DateTime.Today.AddDays(31).ToString("yyyy-MM-dd");

        // The owner signed in on the base seed plus EV3: a "Lista" event of LOC2 (blue, its own
        // font) in two days, Latina, restricted to 21.
        static Telefono Accesso()
        {
            // Seeds the base data and signs in as the owner.
            var telefono = new Telefono(Dati.Base(), Dati.Proprietario);
            // DeepClone copies LOC1, so renaming and recolouring the copy for LOC2 leaves LOC1 as
            // seeded.
            var blu = (JObject)telefono.Database["Locali"]["LOC1"].DeepClone();
            blu["Nome"] = "Blu Bar"; blu["ColorePagina"] = "Blu"; blu["Font"] = "Alba Super";
            // Both writes happen before Avvia, so the app finds LOC2 and EV3 when it first loads
            // the home list.
            telefono.Scrivi("Locali/LOC2", blu);
            // Creates EV3, which starts 48 hours ahead and ends 54 hours ahead. Its type is
            // "Lista" only, which the edit and delete tests rely on for their row layout.
            var ev3 = Dati.Evento("BluNight", 48, 54, "Lista");
            ev3["Locale"] = "LOC2"; ev3["Genere"] = "Latina"; ev3["Restrizioni"] = true; ev3["Eta"] = 21; ev3["DescrizioneRestrizioni"] = "Dress code";
            telefono.Scrivi("Eventi/EV3", ev3);
            // Avvia must come before Accedi, because signing in types into the login page that
            // Avvia opens.
            telefono.Avvia();
            telefono.Accedi("ada@club.it", "password1");
            return telefono;
        }

        // The form for LOC1 filled with a valid paid event, the venue's cover and no switches.
        static readonly string[] Modulo = { "tap CREA", "select LocaliList 0", "type NomeEvento Festa", "type ArtistaEvento DJ Bob",
            "pick PickerGenere Pop", "type DescrizioneEvento Bella serata", "date DataInizioEvento " + Giorno, "time OrarioInizio 22:00",
            "date DataFineEvento " + Dopo, "time OrarioFine 04:00", "tap BottoneImmagine", "answer Copertina Locale", "type PrezzoBiglietto 12.5" };

        /// <summary>
        /// Finds the one event the app created. Every seeded key starts with "EV", so any other key
        /// is new. The result is null when none was saved, and SingleOrDefault throws if two were
        /// saved, which is why the two-event test queries the keys itself.
        /// </summary>
        static JObject Nuovo(Telefono t) => ((JObject)t.Database["Eventi"]).Properties().Where(p => !p.Name.StartsWith("EV")).Select(p => (JObject)p.Value).SingleOrDefault();

        [Fact]
        public void LaHomeMostraGliEventiPerSegmentoConIColoriDelLocaleESiAggiorna()
        {
            using (var t = Accesso())
            {
                // Keeps the view so its IsRefreshing flag can be read after the refresh command.
                var lista = t.Vista<ListView>("lista_eventi");
                var righe = lista.ItemsSource.Cast<OggettoEvento>().ToList();
                // Shows only the two upcoming events in segment 0, with EV1 at 2 hours before EV3
                // at 48. EV2 is past, so it does not appear here.
                Assert.Equal(new[] { "Party", "BluNight" }, righe.Select(e => e.NomeEvento));
                // LOC2's ColorePagina "Blu" must resolve to the BluHangover resource, and its Font
                // "Alba Super" to the font file name "Albas.otf#Albas".
                Assert.Equal((Color)Application.Current.Resources["BluHangover"], righe[1].colorePrimario);
                Assert.Equal("Albas.otf#Albas", righe[1].Font);
                Assert.Equal("Club", righe[0].NomeLocale);
                // Segment 1 holds the past events, and at this point that is only EV2.
                Assert.Contains("1 rows\n     [0] ", t.Esegui("segment SegmentControl 1"));
                Assert.Contains("| Vecchia | Club |", t.Esegui("screen"));

                // Writes EV4, which started 48 hours ago, after the list has loaded. It appears in
                // the past segment only once the list is pulled to refresh.
                t.Scrivi("Eventi/EV4", Dati.Evento("Nuova", -48, -40));
                Assert.Contains("Nuova | Club", t.Esegui("refresh lista_eventi"));
                // The refresh must end by clearing the spinner.
                Assert.False(lista.IsRefreshing);

                // After the refresh, row 0 of the past segment is Nuova and no longer Vecchia, and
                // selecting it opens PaginaEvento.
                Assert.Contains("== Nuova [PaginaEvento]", t.Esegui("select lista_eventi 0"));
            }
        }

        [Fact]
        public void LaPaginaEventoMostraPrezzoDateContatoriERigheConsentite()
        {
            using (var t = Accesso())
            {
                // Opens EV1, the first upcoming event, whose type carries all three ticket kinds.
                string party = t.Esegui("select lista_eventi 0");
                // Shows the price with a comma decimal and a euro sign, so 15.0 from the seed
                // reads "15,00 €".
                Assert.Contains("[0] Prezzo | 15,00 €", party);
                // Shows Lista as a bare count. Prevendita and Tavoli are shown as sold over
                // available: 2 of the seeded 100 prevendite and 1 of the 10 tables.
                Assert.Contains("[4] Lista | 3\n     [5] Prevendita | 2/100\n     [6] Tavoli | 1/10\n     [7] Modifica", party);
                // Offers no Elimina row for EV1. The Lista-only EV3 does show one, which
                // UnEventoListaNonIniziatoSiElimina checks.
                Assert.DoesNotContain("Elimina", party);
                Assert.Contains("Layout_Avvertenza", party);
                // Sizes the parameter list to its rows: 8 rows, [0] to [7], at 45 each.
                Assert.Equal(8 * 45, t.Vista<ListView>("listaParametri").HeightRequest);
                // Shows the day label in local time, so it is checked against EV1's start
                // converted the same way.
                Assert.Contains("GiornoInizioEvento: Label \"" + DateTimeOffset.FromUnixTimeSeconds((long)t.Database["Eventi"]["EV1"]["InizioEvento"]).LocalDateTime.ToString("dd"), party);
                // Opens the ended EV2. It has one row fewer than EV1's 8 and no Modifica row, so a
                // finished event cannot be edited.
                string vecchia = t.Esegui("back", "segment SegmentControl 1", "select lista_eventi 0");
                Assert.Contains("7 rows", vecchia);
                Assert.DoesNotContain("Modifica", vecchia);
            }
        }

        [Fact]
        public void SiCreaUnEventoConPrevenditeETavoliPerUnLocaleAbilitatoEVisibile()
        {
            using (var t = Accesso())
            {
                // Hides LOC2 before the form opens, so that choosing it in the venue list is
                // refused.
                t.Scrivi("Locali/LOC2/Nascosto", true);
                t.Esegui("tap CREA");
                // The first line of the screen carries the hidden-venue warning, and the phone
                // stays on LocaliView and does not open the form.
                Assert.Contains("è nascosto", t.Esegui("select LocaliList 1").Split('\n')[0]);
                Assert.IsType<SelnoNix.Proprietario.Locali.LocaliView>(t.Pagina);

                // Calls Foto before the form, as every test here that answers Libreria does.
                t.Foto();
                // Skips "tap CREA" because the venue list is already on screen, so the remaining
                // steps start by choosing LOC1.
                t.Esegui(Modulo.Skip(1).ToArray());
                // Replaces the venue cover from the form with a library image, then turns on
                // prevendite and tables with their numbers, plus payment at the venue.
                t.Esegui("tap BottoneImmagine", "answer Libreria", "toggle SwitchPrevendita", "type NumeroPrevendite 50", "toggle SwitchTavoli",
                    "type NumeroTavoli 5", "type PrezzoTavoli 150", "type DescrizioneTavoli Bottiglia", "toggle SwitchPagamentoAlLocale");
                Assert.Contains("Evento creato con successo", t.Esegui("tap Crea"));
                // Warns before creating an event that has prevendite, and this is the last dialog
                // shown.
                Assert.StartsWith("Se si crea un evento con prevendite", DeviceScreen.Dialogs.Last().Message);

                JObject ev = Nuovo(t);
                // Takes the key the app generated for the event, which is the only key not
                // starting with "EV".
                string id = ((JObject)t.Database["Eventi"]).Properties().Single(p => !p.Name.StartsWith("EV")).Name;
                // Stores the library image under the event's own key. The saved ImmagineCopertina
                // must point at that same path.
                Assert.True(File.Exists(t.Percorso("storage/Eventi/" + id + "/Copertina/ImmagineCopertina")));
                Assert.EndsWith("Eventi/" + id + "/Copertina/ImmagineCopertina", (string)ev["ImmagineCopertina"]);
                Assert.Equal(("Festa", "DJ Bob", "Pop", "Bella serata", "LOC1", "Lista+Prevendita+Tavolo"),
                    ((string)ev["NomeEvento"], (string)ev["Artista"], (string)ev["Genere"], (string)ev["Descrizione"], (string)ev["Locale"], (string)ev["Tipo"]));
                // Stores the typed "12.5" as the number 12.5, and the table count and table price
                // come back as numbers too.
                Assert.Equal((12.5, 50, 5, 150.0, "Bottiglia", true), ((double)ev["Prezzo"], (int)ev["NumeroPrevendite"], (int)ev["NumeroTavoli"],
                    (double)ev["PrezzoTavolo"], (string)ev["DescrizioneTavolo"], (bool)ev["PagamentoLocale"]));
                // Combines the picked day and the 22:00 time into the saved start, which is
                // compared in local time.
                Assert.Equal(DateTime.Parse(Giorno).AddHours(22), DateTimeOffset.FromUnixTimeSeconds((long)ev["InizioEvento"]).LocalDateTime);

                // Lists the new event on Home with its venue name and genre.
                Assert.Contains("Festa | Club | Pop", t.Esegui("tap Home"));
            }
        }

        [Fact]
        public void DueEventiDiSeguitoTengonoOgnunoLaSuaCopertina()
        {
            using (var t = Accesso())
            {
                t.Foto();
                t.Esegui(Modulo);
                // Saves the first event with a library image.
                t.Esegui("tap BottoneImmagine", "answer Libreria", "tap Crea", "tap Home");
                // Replaces "Festa" only in the NomeEvento step, so the second event repeats the
                // form and keeps the venue cover that Modulo chooses.
                t.Esegui(Modulo.Select(c => c.Replace("Festa", "Festa2")).ToArray());
                t.Esegui("tap Crea");
                // Maps each created event's name to its generated key, because Nuovo would throw
                // on two new events.
                var eventi = ((JObject)t.Database["Eventi"]).Properties().Where(p => !p.Name.StartsWith("EV")).ToDictionary(p => (string)p.Value["NomeEvento"], p => p.Name);
                // Stores the venue's own cover URL for the second event, with no upload. The first
                // event's file keeps its length of 8, and the second event has no storage folder,
                // so the second save neither replaces nor adds a cover file.
                Assert.Equal((string)t.Database["Locali"]["LOC1"]["ImmagineCopertina"], (string)t.Database["Eventi"][eventi["Festa2"]]["ImmagineCopertina"]);
                Assert.Equal(8, new FileInfo(t.Percorso("storage/Eventi/" + eventi["Festa"] + "/Copertina/ImmagineCopertina")).Length);
                Assert.False(Directory.Exists(t.Percorso("storage/Eventi/" + eventi["Festa2"])));
            }
        }

        // A cover that cannot be uploaded leaves the event unsaved and the form open.
        [Fact]
        public void UnaCopertinaNonCaricataNonSalvaLEvento()
        {
            using (var t = Accesso())
            {
                t.Foto();
                // Places an empty file at the storage path, where the uploads would go, so that
                // saving the library cover fails.
                File.WriteAllText(t.Percorso("storage"), "");
                t.Esegui(Modulo);
                t.Esegui("tap BottoneImmagine", "answer Libreria", "tap Crea");
                Assert.Equal("Si e' verificato un errore caricando la foto, riprova piu' tardi", DeviceScreen.Dialogs.Last().Message);
                // Writes no event after the failed upload and keeps the form on screen with the
                // error dialog.
                Assert.Null(Nuovo(t));
                Assert.IsType<FormNuovoEvento>(t.Pagina);
            }
        }

        /// <summary>
        /// Each row gives commands separated by '|', run after the filled form, then the type and
        /// minimum age expected in the saved event. With SwitchGratuito on, the row that also
        /// switched on prevendite and tables still saves as plain "Lista".
        /// </summary>
        [Theory]
        [InlineData("", "Lista", 0)]
        [InlineData("toggle SwitchPrevendita|type NumeroPrevendite 10", "Lista+Prevendita", 0)]
        [InlineData("toggle SwitchTavoli|type NumeroTavoli 3|type PrezzoTavoli 50", "Lista+Tavolo", 0)]
        [InlineData("toggle SwitchPrevendita|type NumeroPrevendite 10|toggle SwitchTavoli|type NumeroTavoli 3|type PrezzoTavoli 50", "Lista+Prevendita+Tavolo", 0)]
        [InlineData("toggle SwitchPrevendita|toggle SwitchTavoli|toggle SwitchGratuito", "Lista", 0)]
        [InlineData("toggle SwitchPrevendita|toggle SwitchTavoli|toggle SwitchRestrizioni|type StepperEta 21", "Lista", 21)]
        public void GliInterruttoriDannoIlTipoELEtaScelta(string interruttori, string tipo, int eta)
        {
            using (var t = Accesso())
            {
                t.Esegui(Modulo);
                // RemoveEmptyEntries lets the first row, an empty string, run no extra command.
                t.Esegui(interruttori.Split('|', StringSplitOptions.RemoveEmptyEntries));
                t.Esegui("tap Crea");
                // Shows the prevendite warning exactly when the saved type is more than plain
                // "Lista".
                Assert.Equal(tipo != "Lista", DeviceScreen.Dialogs.Any(d => d.Message?.StartsWith("Se si crea") == true));
                JObject ev = Nuovo(t);
                // Sets Restrizioni true exactly when an age above 0 was chosen. Rows without the
                // restriction switch expect Eta 0.
                Assert.Equal((tipo, eta, eta > 0), ((string)ev["Tipo"], (int)ev["Eta"], (bool)ev["Restrizioni"]));
            }
        }

        // "-X" leaves out the form's steps that start with X.
        [Theory]
        [InlineData("-tap BottoneImmagine|-answer", "L'evento deve avere un immagine di copertina.")]
        [InlineData("-type NomeEvento", "L'evento deve avere un nome.")]
        [InlineData("-type DescrizioneEvento", "L'evento deve avere una descrizione.")]
        [InlineData("time OrarioFine 21:00|date DataFineEvento {giorno}", "Inserisci una data/ora di fine evento maggiore di quella iniziale")]
        [InlineData("date DataInizioEvento {oggi}|time OrarioInizio 00:00", "Inserisci una data/ora di Inizio evento maggiore di quella corrente")]
        [InlineData("type PrezzoBiglietto 0.2", "Un evento non gratuito deve avere un prezzo!")]
        [InlineData("toggle SwitchPrevendita", "Devi specificare un numero di prevendite!")]
        [InlineData("toggle SwitchPrevendita|type NumeroPrevendite 2.5", "Devi specificare un numero di prevendite!")]
        [InlineData("toggle SwitchTavoli", "Inserisci un numero di tavoli valido.")]
        [InlineData("toggle SwitchTavoli|type NumeroTavoli 3", "Inserisci un prezzo dei tavoli valido.")]
        [InlineData("type NomeEvento ", "L'evento deve avere un nome.")]
        public void UnEventoNonValidoMostraIlMotivoENonVieneScritto(string comandi, string avviso)
        {
            using (var t = Accesso())
            {
                // Fills the placeholders before splitting. "{oggi}" at 00:00 is a start already in
                // the past, and "{giorno}" at 21:00 is an end an hour before the 22:00 start on
                // the same day.
                var passi = comandi.Replace("{giorno}", Giorno).Replace("{oggi}", DateTime.Today.ToString("yyyy-MM-dd")).Split('|');
                // Drops each Modulo step that starts with the text after a '-'. For example,
                // "-answer" removes "answer Copertina Locale", which leaves the event with no
                // cover.
                t.Esegui(Modulo.Where(c => !passi.Any(p => p.StartsWith("-") && c.StartsWith(p.Substring(1)))).ToArray());
                // Runs the remaining steps after the form, so they override values already
                // entered. For example, "type PrezzoBiglietto 0.2" replaces 12.5, and "type
                // NomeEvento " leaves the name blank.
                t.Esegui(passi.Where(p => !p.StartsWith("-")).ToArray());
                t.Esegui("tap Crea");
                // Checks only the last dialog, which is the reason given for refusing to save.
                Assert.Equal(avviso, DeviceScreen.Dialogs.Last().Message);
                Assert.Null(Nuovo(t));
                Assert.IsType<FormNuovoEvento>(t.Pagina);
            }
        }

        [Fact]
        public void LaModificaMostraLEventoSalvatoESalvaLeModifiche()
        {
            using (var t = Accesso())
            {
                // Keeps EV3's original start, to show later that saving the edit leaves it
                // unchanged.
                long inizio = (long)t.Database["Eventi"]["EV3"]["InizioEvento"];
                // Opens BluNight, row 1 of the upcoming list, and then its row 5, the Modifica
                // entry of a Lista event.
                string modulo = t.Esegui("select lista_eventi 1", "select listaParametri 5");
                Assert.Contains("PickerGenere: Picker \"Latina\"", modulo);
                Assert.Contains("EtaMinima: Label \"21\"", modulo);
                Assert.Contains("DescrizioneRestrizioni: Editor \"Dress code\"", modulo);
                Assert.Contains("SwitchRestrizioni: Switch on", modulo);
                // Shows the saved genre, minimum age, restriction text and restriction switch in
                // the edit form, but no prevendite switch.
                Assert.DoesNotContain("SwitchPrevendita", modulo);

                // Going back from the form raises a dialog with Ok and Indietro. Choosing Indietro
                // keeps the form open with its values.
                Assert.Contains("[Ok] [Indietro] -> Indietro", t.Esegui("answer no", "back"));
                Assert.IsType<FormNuovoEvento>(t.Pagina);

                t.Esegui("type ArtistaEvento DJ Zed", "type StepperEta 23");
                Assert.Contains("Evento creato con successo", t.Esegui("tap Salva"));
                JObject ev = (JObject)t.Database["Eventi"]["EV3"];
                // Changes only the artist and the age. Genre, restriction text, type and start are
                // saved as they were.
                Assert.Equal(("DJ Zed", "Latina", 23, "Dress code", "Lista", inizio),
                    ((string)ev["Artista"], (string)ev["Genere"], (int)ev["Eta"], (string)ev["DescrizioneRestrizioni"], (string)ev["Tipo"], (long)ev["InizioEvento"]));
            }
        }

        [Fact]
        public void UnEventoListaNonIniziatoSiElimina()
        {
            using (var t = Accesso())
            {
                // A Lista-only event that has not started has an Elimina row at [6].
                Assert.Contains("[6] Elimina", t.Esegui("select lista_eventi 1"));
                string schermo = t.Esegui("select listaParametri 6");
                // Selecting Elimina removes EV3 from the database and returns to the home list
                // without it.
                Assert.Null(t.Database["Eventi"]["EV3"]);
                Assert.Contains("== I Tuoi Eventi", schermo);
                Assert.DoesNotContain("BluNight", schermo);
            }
        }

        [Fact]
        public void IPartecipantiSiVedonoSiAggiornanoEAprononoLUtente()
        {
            using (var t = Accesso())
            {
                t.Esegui("select lista_eventi 0");
                // Opens the Lista participants from row 4 of EV1. U1 is the only entry seeded
                // under Lista/EV1.
                Assert.Contains("[0] Carlo | Bianchi", t.Esegui("select listaParametri 4"));
                // Shows the Prevendita list from row 5 with sold over available, 2/100, in its
                // toolbar.
                Assert.Contains("toolbar: [2/100]", t.Esegui("back", "select listaParametri 5"));
                t.Scrivi("Utenti/U2", JObject.FromObject(new { Nome = "Dora", Cognome = "Verdi", Citta = "Milano", ImmagineProfilo = "https://img.example/u2.jpg" }));
                // Adds a second prevendita holder while the list is open. The new row appears only
                // after the refresh.
                t.Scrivi("Prevendita/EV1/k2", "U2");
                Assert.Contains("[1] Dora | Verdi", t.Esegui("refresh listaPartecipanti"));
                // Opens the user page for row 1, the user just added, showing the name and city
                // written above.
                string utente = t.Esegui("select listaPartecipanti 1");
                Assert.Contains("NomeUtente: Label \"Dora Verdi\"", utente);
                Assert.Contains("CittaUtente: Label \"Milano\"", utente);
                // Row 6 opens the same participants page for Tavoli.
                Assert.Contains("== Tavoli [PaginaPartecipanti]", t.Esegui("back", "back", "select listaParametri 6"));
            }
        }

        [Fact]
        public void LeStatisticheMostranoConteggioQuotaTotaleEGrafico()
        {
            using (var t = Accesso())
            {
                // Opens EV1's statistics, which start on the Lista ticket type.
                string lista = t.Esegui("select lista_eventi 0", "select listaParametri 1");
                Assert.Contains("n_tipo_corrente: Label \"3\"", lista);
                // Expects a total of 45€, the 3 Lista entries times the seeded price of 15.
                Assert.Contains("totale: Label \"45€\"", lista);
                // Charts the current type against a total of 8, which equals the seed's counters 3
                // + 2 + 1 + 1 + 1.
                Assert.Contains("DonutChart, 2 entries\n    Lista: 3\n    Totale: 8", lista);
                string prevendita = t.Esegui("pick picker_tipo_biglietto Prevendita");
                Assert.Contains("n_tipo_corrente: Label \"2/100\"", prevendita);
                Assert.Contains("Non venduti: 97", prevendita);
                // Choosing "Totale" gives 100% and a five-entry chart.
                string totale = t.Esegui("pick picker_tipo_biglietto Totale");
                Assert.Contains("percentuale_corrente: Label \"100%\"", totale);
                Assert.Contains("totale: Label \"475€\"", totale);
                Assert.Contains("DonutChart, 5 entries", totale);
            }
        }
    }
}
