// The owner's venues: list, create, edit, venue page, hide and show, venue statistics (J9-J13, J20).
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using SelnoNix.Proprietario.Eventi;
using SelnoNix.Proprietario.Gestione_Personale;
using SelnoNix.Proprietario.Locali;
using SelnoNix.Proprietario.Statistiche;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SelnoNix.Tests
{
    /// <summary>
    /// Each test signs in as the owner through Proprietario, opens a menu entry and drives the
    /// venue screens with commands. The checks read screen text, named views, dialogs, popups and
    /// the database.
    /// </summary>
    public class LocaliTests
    {
        /// <summary>
        /// Fills a valid new venue step by step, with steps separated by ';' because the steps
        /// contain spaces. It is a const so that InlineData rows can extend it. Localizing Torino
        /// finds its coordinates in the places.json file written by Proprietario.
        /// </summary>
        const string Completo = "tap photo_camera.png;answer Libreria;type nome_locale_entry Disco;type descrizione Bella disco;" +
            "pick picker_regioni Piemonte;pick picker_provincia Torino;type via_entry Via Po 3;type cap_entry 10123;tap btn_localizza";

        // The owner signed in on the base seed, after the changes; then the menu entry (1 Locali, 2 Statistiche).
        static Telefono Proprietario(int voce, Action<Telefono> prepara = null)
        {
            var telefono = new Telefono(Dati.Base(), Dati.Proprietario);
            // Gives localizing only "Torino" to find, at 45.07, 7.68. A province missing from the
            // file, such as Asti, cannot be localized.
            File.WriteAllText(telefono.Percorso("places.json"), "{\"Torino\":[45.07,7.68]}");
            telefono.Foto();
            // Runs prepara after seeding and before Avvia, so its writes are in place when the app
            // first reads them.
            prepara?.Invoke(telefono);
            telefono.Avvia();
            telefono.Accedi("ada@club.it", "password1");
            // Opens the side menu and picks the entry with index voce.
            telefono.Esegui("menu", "select listView " + voce);
            return telefono;
        }

        /// <summary>
        /// Gives the month label the statistics screens use: the local abbreviated month name in
        /// upper case, with a trailing period removed.
        /// </summary>
        static string Mese(long secondi) => DateTimeOffset.FromUnixTimeSeconds(secondi).LocalDateTime.ToString("MMM").ToUpper().Replace('.', ' ').TrimEnd();

        [Fact]
        public void IlMenuLocaliElencaILocaliDelProprietarioConIlLoroStato()
        {
            using (var telefono = Proprietario(1, t =>
            {
                // LOC2 belongs to the same owner but is not enabled, so it is listed as Bloccato.
                t.Scrivi("Locali/LOC2", new JObject { ["Nome"] = "Bar", ["Città"] = "Asti", ["Abilitato"] = false, ["Proprietario"] = "OWN1", ["Indirizzo"] = "" });
                // LOC3 belongs to OWN2, so it must not be listed for the signed-in owner.
                t.Scrivi("Locali/LOC3", new JObject { ["Nome"] = "Altrui", ["Abilitato"] = true, ["Proprietario"] = "OWN2", ["Indirizzo"] = "" });
            }))
            {
                string schermo = telefono.Esegui("screen");
                Assert.IsType<LocaliView>(telefono.Pagina);
                // Each row reads name, city, then the name again with its state: Abilitato when
                // enabled, Bloccato when not.
                Assert.Contains("Club | Torino | Club (Abilitato)", schermo);
                Assert.Contains("Bar | Asti | Bar (Bloccato)", schermo);
                Assert.DoesNotContain("Altrui", schermo);
            }
        }

        [Fact]
        public void UnNuovoLocaleVieneCaricatoBloccatoEMostratoNellElenco()
        {
            using (var telefono = Proprietario(1))
            {
                // Font index 3 and colour segment 2 are saved below as "Deco Future Black" and
                // "Verde".
                telefono.Esegui("tap Aggiungi", "pick picker_font 3", "segment segm_colore_locale 2", "type telefono_lbl 0112");
                Assert.Equal("Nuovo Locale", telefono.Vista<Label>("ToolbarTitle").Text);
                string schermo = telefono.Esegui(Completo.Split(';'));
                // Localizing shows the venue name with the Torino coordinates taken from
                // places.json.
                Assert.Contains("\"Disco\" (45.07, 7.68)", schermo);
                schermo = telefono.Esegui("tap Salva");
                Assert.Contains("msg_lbl: Label \"Locale creato con successo.\"", schermo);

                var nuovo = telefono.Database["Locali"].Children<JProperty>().Single(p => p.Name != "LOC1").Value;
                // Saves a new venue as not enabled and assigns it to the signed-in owner.
                Assert.False((bool)nuovo["Abilitato"]);
                Assert.Equal("OWN1", (string)nuovo["Proprietario"]);
                Assert.Equal("Piemonte|Torino|Via Po 3|10123|Verde|Deco Future Black|0112", string.Join("|",
                    new[] { "Regione", "Città", "Indirizzo", "Cap", "ColorePagina", "Font", "Telefono" }.Select(k => (string)nuovo[k])));
                Assert.Equal(45.07, (double)nuovo["Latitudine"]);
                // Saves the cover as a file URI whose local path exists under the phone's storage
                // folder.
                Assert.True(File.Exists(new Uri((string)nuovo["ImmagineCopertina"]).LocalPath));
                Assert.StartsWith(telefono.Percorso("storage"), new Uri((string)nuovo["ImmagineCopertina"]).LocalPath);

                // Home returns to the venue list, where the new venue shows as Bloccato.
                schermo = telefono.Esegui("tap Home");
                Assert.IsType<LocaliView>(telefono.Pagina);
                Assert.Contains("Disco | Torino | Disco (Bloccato)", schermo);
            }
        }

        [Fact]
        public void LaModificaApreIlLocaleCompilatoESalvaLeModifiche()
        {
            // Sets LOC1's region and city before start-up, to check that the edit form's pickers
            // load the saved values and not defaults.
            using (var telefono = Proprietario(1, t => { t.Scrivi("Locali/LOC1/Regione", "Lombardia"); t.Scrivi("Locali/LOC1/Città", "Como"); }))
            {
                telefono.Esegui("select LocaliList 0", "tap modificaLocale");
                Assert.Equal("Modifica Club", telefono.Vista<Label>("ToolbarTitle").Text);
                Assert.Equal("Lombardia", telefono.Vista<Picker>("picker_regioni").SelectedItem.ToString());
                Assert.Equal("Como", telefono.Vista<Picker>("picker_provincia").SelectedItem.ToString());
                // Fills the edit form's text fields from LOC1 as seeded.
                Assert.Equal("Via Roma 1|10100|info@club.it|Il club", string.Join("|", telefono.Vista<InputView>("via_entry").Text,
                    telefono.Vista<InputView>("cap_entry").Text, telefono.Vista<InputView>("email_lbl").Text, telefono.Vista<InputView>("descrizione").Text));

                telefono.Esegui("type nome_locale_entry Club Due", "pick picker_provincia Varese", "segment segm_colore_locale 4", "tap Salva");
                Assert.Contains("Locale creato con successo.", telefono.Esegui("screen"));
                var locale = telefono.Database["Locali"];
                // Editing rewrites LOC1 and adds no venue. The cover and the enabled flag stay as
                // they were, and colour segment 4 is saved as "Oro".
                Assert.Single(locale);
                Assert.Equal("Club Due|Varese|Oro|https://img.example/c.jpg|True", string.Join("|", new[] { "Nome", "Città", "ColorePagina", "ImmagineCopertina", "Abilitato" }
                    .Select(k => (string)locale["LOC1"][k])));
            }
        }

        [Fact]
        public void LaPaginaDelLocaleApreLeSueOpzioni()
        {
            // Moves EV1's start to one hour ago, so the venue has an event in progress.
            using (var telefono = Proprietario(1, t => t.Scrivi("Eventi/EV1/InizioEvento", Dati.Ora(-1))))
            {
                string schermo = telefono.Esegui("select LocaliList 0");
                Assert.IsType<PaginaLocale>(telefono.Pagina);
                // Labels the button of an event in progress with the event name and "in corso".
                Assert.Contains("ButtonEvent: Button \"Party - in corso\"", schermo);
                // Counts both EV1 and EV2, since both belong to LOC1.
                Assert.Contains("[0] Eventi | 2", schermo);

                telefono.Esegui("select listaParametri 1");
                // Row 1 opens a maps URL made from LOC1's latitude, longitude and name, with zoom
                // 15.
                Assert.Equal("http://maps.google.com/maps?q=45.07,7.68(Club)&z=15", DeviceScreen.OpenedUris.Last().OriginalString);
                telefono.Esegui("select listaParametri 4");
                Assert.Contains("Email: info@club.it", telefono.Avviso);
                telefono.Esegui("select listaParametri 5");
                // Hiding is refused while EV1 is in progress, and Nascosto stays false.
                Assert.Contains("Non puoi nascondere il Locale se un evento è in corso.", telefono.Avviso);
                Assert.False((bool)telefono.Database["Locali"]["LOC1"]["Nascosto"]);

                // Row 2 opens ListaDipendenti, which lists U1, the PR seeded under Pr/LOC1.
                Assert.Contains("Carlo | Bianchi", telefono.Esegui("select listaParametri 2"));
                Assert.IsType<ListaDipendenti>(telefono.Pagina);
                telefono.Esegui("back", "select listaParametri 3");
                Assert.IsType<StatisticheLocali>(telefono.Pagina);
                // Row 3 opens the venue statistics as a modal page, the only one on the modal
                // stack.
                Assert.Single(Platform.ModalStack);
                telefono.Esegui("back", "tap ButtonEvent");
                // The event button opens the page of the running event, titled with its name.
                Assert.IsType<PaginaEvento>(telefono.Pagina);
                Assert.Equal("Party", telefono.Pagina.Title);
            }
        }

        [Theory]
        [InlineData(false, false, "Locale Bloccato")]
        [InlineData(true, true, "Locale Nascosto")]
        [InlineData(false, true, "Locale Bloccato|Locale Nascosto")]
        public void UnLocaleBloccatoONascostoLoAvvisaAllApertura(bool abilitato, bool nascosto, string avvisi)
        {
            // When both flags apply, two popups stack in the order Bloccato then Nascosto.
            using (var telefono = Proprietario(1, t => { t.Scrivi("Locali/LOC1/Abilitato", abilitato); t.Scrivi("Locali/LOC1/Nascosto", nascosto); }))
            {
                telefono.Esegui("select LocaliList 0");
                Assert.Equal(avvisi, string.Join("|", PopupNavigation.Instance.PopupStack.Select(p => p.FindByName<Label>("title_lbl").Text)));
                // Sends one "back" per popup to close them all. The page then offers Mostra for a
                // hidden venue and Nascondi otherwise.
                Assert.Contains(nascosto ? "[5] Mostra" : "[5] Nascondi", telefono.Esegui(avvisi.Split('|').Select(a => "back").ToArray()));
            }
        }

        [Fact]
        public void NascondereEMostrareIlLocaleLoScriveNelDatabase()
        {
            using (var telefono = Proprietario(1))
            {
                // Row 5 asks for confirmation, hides the venue and shows the "Locale Nascosto"
                // popup.
                string schermo = telefono.Esegui("select LocaliList 0", "select listaParametri 5");
                Assert.Contains("Sei sicuro di voler nascondere il Locale?", DeviceScreen.Dialogs.Last().Message);
                Assert.Contains("title_lbl: Label \"Locale Nascosto\"", schermo);
                Assert.True((bool)telefono.Database["Locali"]["LOC1"]["Nascosto"]);

                // Closing the popup leaves row 5 reading Mostra. Selecting it again shows the
                // venue and writes Nascosto false.
                Assert.Contains("[5] Mostra", telefono.Esegui("back"));
                Assert.Contains("[5] Nascondi", telefono.Esegui("select listaParametri 5"));
                Assert.False((bool)telefono.Database["Locali"]["LOC1"]["Nascosto"]);
            }
        }

        [Fact]
        public void LeStatisticheMostranoRicaviEventiEBigliettiDeiPr()
        {
            // Sets EV1 to now and EV2 to 60 days ago, so only EV1 falls in the current month.
            long ev1 = Dati.Ora(0), ev2 = Dati.Ora(-24 * 60);
            using (var telefono = Proprietario(2, t =>
            {
                t.Scrivi("Eventi/EV1/InizioEvento", ev1);
                t.Scrivi("Eventi/EV2/InizioEvento", ev2);
                // Gives U1 5 Lista tickets for EV2, on top of the 2 prevendite already seeded for
                // EV1.
                t.Scrivi("BigliettiVenduti/U1/EV2", new JObject { ["Lista"] = 5 });
            }))
            {
                string schermo = telefono.Esegui("select LocaliList 0");
                Assert.IsType<StatisticheLocali>(telefono.Pagina);
                Assert.Contains("*[0] Carlo Bianchi", schermo);
                // This month's count is EV1's 2 tickets. The total adds EV2's 5, giving 7.
                Assert.Contains("venduti_mese: Label \"Biglietti venduti questo mese: 2\"", schermo);
                Assert.Contains("venduti_totali: Label \"Biglietti venduti totali: 7\"", schermo);

                // Picks the year by its index in the picker, since the command selects by
                // position.
                int anno = telefono.Vista<Picker>("picker_anno").Items.IndexOf(DateTime.Now.Year.ToString());
                schermo = telefono.Esegui("pick picker_anno " + anno, "pick picker_mese " + Mese(ev1), "pick picker_nome_evento Party");
                Assert.Contains($"    {Mese(ev1)}: 490", schermo);
                Assert.Contains("ricavi_totali: Label \"490€\"", schermo);
                // Charts EV1's ticket kinds with five entries, starting with the seeded counts 3
                // and 2.
                Assert.Contains("DonutChart, 5 entries\n    Lista: 3\n    Prevendita: 2", schermo);

                // Tapping the PR carousel opens U1's user page.
                telefono.Esegui("tap carousel_pr");
                Assert.IsType<PaginaUtente>(telefono.Pagina);
                Assert.Equal("Carlo Bianchi", telefono.Vista<Label>("NomeUtente").Text);
            }
        }

        [Fact]
        public void LeStatisticheRaggruppanoGliEventiPerAnnoEMese()
        {
            // Each tuple is year, month, day and Lista count. March 2025 holds two events, so its
            // bar adds them.
            var eventi = new[] { (2025, 3, 10, 1), (2026, 1, 12, 8), (2025, 3, 20, 2), (2025, 6, 15, 4) };
            using (var telefono = Proprietario(2, t =>
            {
                var nodo = new JObject();
                foreach (var (anno, mese, giorno, lista) in eventi)
                {
                    var evento = Dati.Evento("E" + mese, 0, 1, "Lista");
                    // Sets the start at 21:00 local time on the given day, so the event falls in
                    // that local month.
                    evento["InizioEvento"] = new DateTimeOffset(new DateTime(anno, mese, giorno, 21, 0, 0)).ToUnixTimeSeconds();
                    evento["nLista"] = lista;
                    // The keys join year, month and day, which makes them unique for these four
                    // tuples.
                    nodo["E" + anno + mese + giorno] = evento;
                }
                // Replaces the whole Eventi node, so only these four events exist.
                t.Scrivi("Eventi", nodo);
            }))
            {
                // Builds the expected label for a month with the same Mese helper the tests
                // compare against.
                Func<int, int, string> etichetta = (anno, mese) => Mese(new DateTimeOffset(new DateTime(anno, mese, 15)).ToUnixTimeSeconds());
                Func<string, string> anno = a => "pick picker_anno " + telefono.Vista<Picker>("picker_anno").Items.IndexOf(a);
                // Reads the revenue bars as "label:value" pairs sorted alphabetically, so the
                // comparison does not depend on bar order.
                Func<string> barre = () => string.Join(",", ((Microcharts.BarChart)telefono.Vista<Microcharts.Forms.ChartView>("chart_ricavi_totali").Chart)
                    .Entries.Select(e => e.Label + ":" + e.ValueLabel).OrderBy(e => e));
                telefono.Esegui("select LocaliList 0");
                Assert.Equal(new[] { "2025", "2026" }, telefono.Vista<Picker>("picker_anno").Items.OrderBy(a => a));
                telefono.Esegui(anno("2025"));
                // March 2025 earns (1 + 2) × 15 = 45 and June 2025 earns 4 × 15 = 60.
                Assert.Equal(string.Join(",", new[] { $"{etichetta(2025, 3)}:45", $"{etichetta(2025, 6)}:60" }.OrderBy(e => e)), barre());

                telefono.Esegui(anno("2026"));
                // January 2026 earns 8 × 15 = 120, its only bar.
                Assert.Equal($"{etichetta(2026, 1)}:120", barre());
                telefono.Esegui(anno("2025"), "pick picker_mese " + etichetta(2025, 3));
                // The month picker lists only the 2025 months that have events, and picking March
                // lists its two events.
                Assert.Equal(new[] { etichetta(2025, 3), etichetta(2025, 6) }.OrderBy(m => m), telefono.Vista<Picker>("picker_mese").Items.OrderBy(m => m));
                Assert.Equal(2, telefono.Vista<Picker>("picker_nome_evento").Items.Count);
            }
        }

        [Theory]
        [InlineData("tap Salva", "Salva Locale|Il Locale deve avere una copertina!|Il Locale deve avere un indirizzo.|Il Locale deve avere una posizione(localizzalo con l'apposito pulsante).")]
        [InlineData(Completo + ";type nome_locale_entry ;type descrizione ;tap Salva", "Salva Locale|Il Locale deve avere un nome.|Il Locale deve avere una descrizione.")]
        [InlineData(Completo + ";fuoco descrizione;type descrizione ;sfuoco descrizione;tap Salva", "Salva Locale|Il Locale deve avere una descrizione.")]
        [InlineData(Completo + ";answer no;tap Salva", "Salva Locale")]
        [InlineData("type via_entry Via Po 3;tap btn_localizza", "Devi inserire una via ed una città per localizzare il Locale!")]
        [InlineData("pick picker_regioni Piemonte;pick picker_provincia Asti;type via_entry Via Po 3;type cap_entry 14100;tap btn_localizza", "Non è stato possibile localizzare il Locale.")]
        public void IlModuloDelLocaleControllaICampi(string comandi, string avvisi)
        {
            using (var telefono = Proprietario(1))
            {
                telefono.Esegui("tap Aggiungi");
                // Counts the dialogs already shown, so only dialogs raised by this row's commands
                // are compared.
                int prima = DeviceScreen.Dialogs.Count;
                foreach (string comando in comandi.Split(';'))
                {
                    // "fuoco X" / "sfuoco X": the keyboard's focus moves onto X or off it, as its renderer reports.
                    if (comando.Split(' ')[0].EndsWith("fuoco"))
                        DeviceScreen.RunOnMainThread(() => ((IElementController)telefono.Vista<VisualElement>(comando.Split(' ')[1])).SetValueFromRenderer(
                            (BindablePropertyKey)typeof(VisualElement).GetField("IsFocusedPropertyKey", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null),
                            comando.StartsWith("fuoco")));
                    else
                        telefono.Esegui(comando);
                }
                // Keeps the title of each alert titled "Salva Locale" and the message of every
                // other alert. This gives a list such as "Salva Locale|Il Locale deve avere un
                // nome.", and dialogs that are not alerts are left out.
                Assert.Equal(avvisi, string.Join("|", DeviceScreen.Dialogs.Skip(prima).Where(d => d.Kind == "alert").Select(d => d.Title == "Salva Locale" ? d.Title : d.Message)));
                // A refused form writes no venue, so LOC1 stays the only one, and the form stays
                // open.
                Assert.Single(telefono.Database["Locali"]);
                Assert.IsType<NewModificaLocale>(telefono.Pagina);
            }
        }
    }
}
