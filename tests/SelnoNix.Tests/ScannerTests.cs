/*
 * Drives the ticket scanner for the owner and the collaborator on a seed where EV3 starts
 * tomorrow. Collaborator tests go through ApriScanner, which sets the device position in
 * SELNONIX_POSITION before Avvia, signs in and taps Scanner. Position and event start time decide
 * whether PaginaScanner opens or an alert keeps the home page. Tickets are fed with the scan
 * command as event, user and type, and stamped tickets are read under Partecipanti/EV1 in the
 * database file.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SelnoNix.Collaboratore;
using SelnoNix.Popup;
using SelnoNix.Scanner;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SelnoNix.Tests
{
    public class ScannerTests
    {
        // The base seed plus EV3 tomorrow, so the collaborator has two upcoming events.
        static Telefono Telefono()
        {
            var telefono = new Telefono(Dati.Base(), Dati.Proprietario, Dati.Collaboratore);
            telefono.Scrivi("Eventi/EV3", Dati.Evento("Domani", 26, 32));
            return telefono;
        }

        // The collaborator signs in at the given position and taps "Scanner".
        static string ApriScanner(Telefono telefono, string posizione = "45.071,7.681")
        {
            // Must be set before Avvia, and again in each test, because the Telefono constructor
            // clears it. The format is latitude,longitude.
            Environment.SetEnvironmentVariable("SELNONIX_POSITION", posizione);
            telefono.Avvia();
            telefono.Accedi("bea@club.it", "password2");
            return telefono.Esegui("tap Scanner");
        }

        /// <summary>
        /// Null until some ticket for EV1 has been stamped.
        /// </summary>
        static JToken Partecipanti(Telefono telefono) => telefono.Database["Partecipanti"]?["EV1"];

        [Fact]
        public void IlProprietarioSceglieLEventoEApreLoScanner()
        {
            using (var telefono = Telefono())
            {
                telefono.Avvia();
                telefono.Accedi("ada@club.it", "password1");
                // The owner's menu item 5 opens the event picker. With EV3 added it holds two
                // events, none of them preselected.
                string schermo = telefono.Esegui("menu", "select listView 5");
                Assert.IsType<SelezioneScanner>(telefono.Pagina);
                Assert.Contains("pickerEvento: Picker (none of 2 items", schermo);
                Assert.Contains("pickerEvento: Picker \"Party\" (item 0 of 2)", telefono.Esegui("pick pickerEvento 0"));
                schermo = telefono.Esegui("tap bottoneScanner");
                Assert.IsType<PaginaScanner>(telefono.Pagina);
                Assert.Contains("\"Partecipanti: 0\"", schermo);
            }
        }

        [Fact]
        public void LaCasaDelCollaboratoreMostraIlProssimoEventoERicarica()
        {
            using (var telefono = Telefono())
            {
                telefono.Avvia();
                string schermo = telefono.Accedi("bea@club.it", "password2");
                Assert.IsType<Main_page_collaboratore>(telefono.Pagina);
                Assert.Contains("name_label: Label \"Ciao Bea!\"", schermo);
                Assert.Contains("ImmagineProfilo: CachedImage https://img.example/bea.jpg", schermo);
                // Signing in also writes the device's push token into the collaborator's node.
                Assert.Equal(File.ReadAllText(telefono.Percorso("push-token.txt")).Trim(), (string)telefono.Database["Collaboratori"]["COL1"]["token"]);
                Assert.Contains("nome_evento: Label \"Party\"", schermo);
                Assert.Contains("nome_Locale: Label \"Club ", schermo);

                // Adds an event running from an hour ago to an hour from now. After the reload it
                // replaces Party as the event shown, and no dialog appears.
                telefono.Scrivi("Eventi/EV4", Dati.Evento("Aperitivo", -1, 1));
                schermo = telefono.Esegui("tap btn_ricarica");
                Assert.Contains("nome_evento: Label \"Aperitivo\"", schermo);
                Assert.Empty(DeviceScreen.Dialogs);
            }
        }

        // Near the venue, or standing right at it.
        [Theory]
        [InlineData(45.07, 7.68, "45.071,7.681")]
        [InlineData(46.92, 16.32, "46.92,16.32")]
        public void IlCollaboratoreVicinoAlLocaleApreLoScanner(double latitudine, double longitudine, string posizione)
        {
            using (var telefono = Telefono())
            {
                // Moves the venue to the given coordinates. The second row puts the device exactly
                // at them.
                telefono.Scrivi("Locali/LOC1/Latitudine", latitudine);
                telefono.Scrivi("Locali/LOC1/Longitudine", longitudine);
                ApriScanner(telefono, posizione);
                Assert.IsType<PaginaScanner>(telefono.Pagina);
                Assert.Empty(DeviceScreen.Dialogs);
            }
        }

        [Theory]
        [InlineData("45.2,7.68", 2, "Sei troppo distante da Club !")]
        [InlineData("45.071,7.681", 14, "E' ancora troppo presto per scannerizzare biglietti per questo evento")]
        public void IlCollaboratoreLontanoOInAnticipoNonApreLoScanner(string posizione, double inizioOre, string avviso)
        {
            using (var telefono = Telefono())
            {
                // EV1 is rewritten to start after the given number of hours. Position 45.2,7.68
                // brings the distance alert, and a start 14 hours away brings the too-early alert.
                telefono.Scrivi("Eventi/EV1", Dati.Evento("Party", inizioOre, inizioOre + 6));
                ApriScanner(telefono, posizione);
                Assert.IsType<Main_page_collaboratore>(telefono.Pagina);
                Assert.Contains(avviso, telefono.Avviso);
            }
        }

        [Fact]
        public void IlBigliettoConvalidatoEntraTraIPartecipanti()
        {
            using (var telefono = Telefono())
            {
                ApriScanner(telefono);
                string schermo = telefono.Esegui("tap buttonScanCustomOverlay", "scan EV1 U1 Prevendita");
                Assert.IsType<ConvalidaUtente>(telefono.Pagina);
                Assert.Contains("imgProfilo: CachedImage https://img.example/u1.jpg", schermo);
                Assert.Contains("LabelNome: Label \"Carlo Bianchi\"", schermo);
                // The expected age is the current year minus 2000, so the check follows the
                // calendar.
                Assert.Contains($"LabelEta: Label \"{DateTime.Now.Year - 2000} anni\"", schermo);
                Assert.Contains("LabelTipoBiglietto: Label \"Prevendita\"", schermo);

                // "Annulla" is the close button over the popup's top corner.
                var annulla = ((Grid)((Frame)((ContentPage)telefono.Pagina).Content).Content).Children.OfType<Button>().Single(b => string.IsNullOrEmpty(b.Text));
                // Clicked on the main thread like a real tap. Closing returns to the scanner
                // without stamping, so Partecipanti stays null.
                DeviceScreen.RunOnMainThread(() => annulla.SendClicked());
                Assert.IsType<PaginaScanner>(telefono.Pagina);
                Assert.Null(Partecipanti(telefono));

                // Convalida stamps U1 under one generated key, and the scanner's counter then
                // reads 1.
                schermo = telefono.Esegui("tap buttonScanCustomOverlay", "scan EV1 U1 Prevendita", "tap Convalida");
                Assert.IsType<PaginaScanner>(telefono.Pagina);
                Assert.Equal("U1", (string)Partecipanti(telefono).Children<JProperty>().Single().Value);
                Assert.Contains("\"Partecipanti: 1\"", schermo);
                Assert.Empty(DeviceScreen.Dialogs);
            }
        }

        [Theory]
        [InlineData("EV2 U1 Lista", "L'evento del biglietto non coincide con l'evento in corso")]
        [InlineData("EV1 U2 Lista", "Questo biglietto e' gia' stato obliterato")]
        [InlineData("biglietto", "Il biglietto non appartiene al circuito Hangover")]
        public void IBigliettiNonValidiSonoRifiutati(string codice, string avviso)
        {
            using (var telefono = Telefono())
            {
                // U2 is already stamped for EV1, so the second row is a repeat scan. Assert.Single
                // below shows that no row adds an entry.
                telefono.Scrivi("Partecipanti/EV1", new JObject { ["k0"] = "U2" });
                ApriScanner(telefono);
                // A code not in the form "event user type", such as "biglietto", gets the circuit
                // alert.
                telefono.Esegui("tap buttonScanCustomOverlay", "scan " + codice);
                Assert.IsType<PaginaScanner>(telefono.Pagina);
                Assert.Contains(avviso, telefono.Avviso);
                Assert.Single(Partecipanti(telefono));
            }
        }
    }
}
