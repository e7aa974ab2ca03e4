/*
 * Covers the receipts list, the receipt detail page and the receipt-line calculation. Ricevute
 * seeds a paid, long-ended event and extra tables on EV2, signs the owner in and opens menu item
 * 3. After that, the helpers read the visible ListView's ItemsSource directly. Righe turns
 * InfoRicevuta rows into one comparable string. The last two tests call
 * UtilityRicevute.generaVociRicevuta with the seed's TassiCambio rates and never start the app.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using SelnoNix.Oggetti;
using SelnoNix.Ricevuta;
using SelnoNix.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SelnoNix.Tests
{
    public class RicevuteTests
    {
        // Signed in as the owner, on "Ricevute"; EV2 (ended, unpaid) gets 4 tables beside 1 booked, EV3 ended and paid.
        static Telefono Ricevute()
        {
            var telefono = new Telefono(Dati.Base(), Dati.Proprietario);
            // Offsets are in hours, so this event started 40 days ago and ran for 6 hours. Saldato
            // true places it in the paid segment.
            var pagata = Dati.Evento("Pagata", -24 * 40, -24 * 40 + 6);
            pagata["Saldato"] = true;
            telefono.Scrivi("Eventi/EV3", pagata);
            // Overwrites only nTavoli on EV2 and leaves its other seeded fields as they are.
            telefono.Scrivi("Eventi/EV2/nTavoli", 4);
            telefono.Avvia();
            telefono.Accedi("ada@club.it", "password1");
            telefono.Esegui("menu", "select listView 3");
            return telefono;
        }

        /// <summary>
        /// Names are read straight from the list's ItemsSource, so the asserted order is the list's
        /// own order.
        /// </summary>
        static string[] Eventi(Telefono telefono) =>
            ((IEnumerable<OggettoEvento>)telefono.Vista<ListView>("listaParametri").ItemsSource).Select(e => e.NomeEvento).ToArray();

        /// <summary>
        /// Rows with an empty Chiave are dropped, and non-breaking spaces become plain ones so
        /// amounts can be written as "2,25 €". Each row is Chiave|Numero|Valore, and rows are
        /// joined with "; ".
        /// </summary>
        static string Righe(IEnumerable<InfoRicevuta> voci) =>
            string.Join("; ", voci.Where(v => v.Chiave != "").Select(v => v.Chiave + "|" + v.Numero + "|" + v.Valore)).Replace('\u00A0', ' ');

        [Fact]
        public void LaListaMostraLeRicevuteDelSegmentoScelto()
        {
            using (var telefono = Ricevute())
            {
                Assert.IsType<ListaRicevuta>(telefono.Pagina);
                Assert.Equal(new[] { "Vecchia" }, Eventi(telefono));

                // Segment 1 lists paid ended events, segment 0 unpaid ones.
                telefono.Esegui("segment SegmentControl 1");
                Assert.Equal(new[] { "Pagata" }, Eventi(telefono));

                telefono.Esegui("segment SegmentControl 0");
                // EV4 ended 24 hours ago. It appears only after the refresh command, ahead of the
                // older Vecchia.
                telefono.Scrivi("Eventi/EV4", Dati.Evento("Ieri", -30, -24));
                telefono.Esegui("refresh listaParametri");
                Assert.Equal(new[] { "Ieri", "Vecchia" }, Eventi(telefono));
            }
        }

        [Fact]
        public void LaRicevutaMostraLEventoELeVociDovute()
        {
            using (var telefono = Ricevute())
            {
                string schermo = telefono.Esegui("select listaParametri 0");
                Assert.IsType<SelnoNix.Ricevuta.Ricevuta>(telefono.Pagina);
                // The start time comes from the Unix seconds in the database converted to local
                // time, so the check holds in any time zone.
                var inizio = System.DateTimeOffset.FromUnixTimeSeconds((long)telefono.Database["Eventi"]["EV2"]["InizioEvento"]).LocalDateTime;
                Assert.Equal(inizio.ToString("HH:mm"), telefono.Vista<Label>("OrarioInizioEvento").Text);
                Assert.Equal("Vecchia", telefono.Vista<Label>("NomeEvento").Text);
                // Worked sum: 2,25 + 2,40 + 10,00 + 80,00 = 94,65.
                Assert.Equal("% Lista|3|2,25 €; % Prevendita|2|2,40 €; % Tavoli Prenotati|1|10,00 €; % Tavoli|4|80,00 €; Totale||94,65 €",
                    Righe((IEnumerable<InfoRicevuta>)telefono.Vista<ListView>("listaParametri").ItemsSource));
            }
        }

        [Fact]
        public void UnTassoMancanteDaErrore()
        {
            using (var telefono = Ricevute())
            {
                var tassi = (JObject)telefono.Database["TassiCambio"];
                // Removing one rate and writing the whole TassiCambio node back makes the receipt
                // fail to load its amounts.
                tassi.Remove("TassoLista50");
                telefono.Scrivi("TassiCambio", tassi);
                telefono.Esegui("select listaParametri 0");
                Assert.Contains("Non è stato possibile caricare l'importo", telefono.Avviso);
                // A null ItemsSource also counts as empty here.
                Assert.Empty((IEnumerable<InfoRicevuta>)telefono.Vista<ListView>("listaParametri").ItemsSource ?? new InfoRicevuta[0]);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SaldareScriveSaldatoSoloFuoriDallaBeta(bool beta)
        {
            using (var telefono = Ricevute())
            {
                // Set after construction, because every Telefono resets BETA to true.
                Funzioni.BETA = beta;
                telefono.Esegui("select listaParametri 0");
                int avvisi = DeviceScreen.Dialogs.Count;
                telefono.Esegui("tap Salda");
                // In beta, the tap only adds the not-available dialog and Saldato stays false.
                // Outside beta, Saldato becomes true and no dialog is added.
                Assert.Equal(!beta, (bool)telefono.Database["Eventi"]["EV2"]["Saldato"]);
                Assert.Equal(beta ? avvisi + 1 : avvisi, DeviceScreen.Dialogs.Count);
                if (beta)
                    Assert.Contains("Questa funzione non è ancora disponibile", telefono.Avviso);
            }
        }

        // A free event pays its free-entry rate (Dati.Base: 0.5 up to 50 guests) for each guest.
        [Fact]
        public void UnEventoGratuitoPagaLaTariffaPerOgniOspite()
        {
            var evento = Dati.Evento("Serata", -30, -24, "Lista");
            evento["Prezzo"] = 0.0;
            // The rates are the seed's TassiCambio node read as a name-to-double dictionary.
            var tassi = JObject.Parse(Dati.Base())["TassiCambio"].ToObject<Dictionary<string, double>>();
            // Worked: 3 guests × 0,50 = 1,50, with no other line since Tipo is Lista.
            Assert.Equal("% Lista|3|1,50 €; Totale||1,50 €", Righe(UtilityRicevute.generaVociRicevuta(evento.ToObject<OggettoEvento>(), tassi)));
        }

        // Rates of Dati.Base; Prezzo 15, PrezzoTavolo 200. Tiers: up to 50 / 51-99 / from 100 (Lista, Prevendita), up to 5 / 6-9 / from 10 tables (TP, TA: TA only when paid at the venue).
        [Theory]
        [InlineData("Lista", 3, 0, 0, 0, true, "% Lista|3|2,25 €; Totale||2,25 €")]
        [InlineData("Lista", 60, 0, 0, 0, true, "% Lista|60|36,00 €; Totale||36,00 €")]
        [InlineData("Lista", 150, 0, 0, 0, true, "% Lista|150|67,50 €; Totale||67,50 €")]
        [InlineData("Lista+Prevendita", 3, 2, 0, 0, true, "% Lista|3|2,25 €; % Prevendita|2|2,40 €; Totale||4,65 €")]
        [InlineData("Lista+Prevendita", 3, 60, 0, 0, true, "% Lista|3|2,25 €; % Prevendita|60|63,00 €; Totale||65,25 €")]
        [InlineData("Lista+Prevendita", 3, 150, 0, 0, true, "% Lista|3|2,25 €; % Prevendita|150|135,00 €; Totale||137,25 €")]
        [InlineData("Lista+Tavolo", 3, 2, 4, 1, true, "% Lista|3|2,25 €; % Tavoli Prenotati|1|10,00 €; % Tavoli|4|80,00 €; Totale||92,25 €")]
        [InlineData("Lista+Tavolo", 3, 0, 7, 2, true, "% Lista|3|2,25 €; % Tavoli Prenotati|2|16,00 €; % Tavoli|7|126,00 €; Totale||144,25 €")]
        [InlineData("Lista+Prevendita+Tavolo", 3, 2, 12, 3, true, "% Lista|3|2,25 €; % Prevendita|2|2,40 €; % Tavoli Prenotati|3|18,00 €; % Tavoli|12|192,00 €; Totale||214,65 €")]
        [InlineData("Lista+Prevendita+Tavolo", 3, 2, 7, 2, false, "% Lista|3|2,25 €; % Prevendita|2|2,40 €; % Tavoli Prenotati|2|0,00 €; % Tavoli|7|126,00 €; Totale||130,65 €")]
        public void LeVociSeguonoTipoEFasciaDiTasso(string tipo, int nLista, int nPrevendita, int nTavoli, int nTavoliPrenotati, bool pagamentoLocale, string attese)
        {
            // Worked from the rows. Lista: 3 × 15 = 45 → 2,25; 60 × 15 = 900 → 36,00; 150 × 15 =
            // 2250 → 67,50. Tavoli: 4 × 200 = 800 → 80,00; 7 → 1400 → 126,00; 12 → 2400 → 192,00.
            // Booked tables: 1 → 10,00, 2 → 16,00, 3 → 18,00. With PagamentoLocale false, the
            // booked line is 0,00 while Tavoli keeps 126,00.
            var evento = Dati.Evento("Serata", -30, -24, tipo);
            evento["nLista"] = nLista;
            evento["nPrevendita"] = nPrevendita;
            evento["nTavoli"] = nTavoli;
            evento["nTavoliPrenotati"] = nTavoliPrenotati;
            evento["PagamentoLocale"] = pagamentoLocale;
            var tassi = JObject.Parse(Dati.Base())["TassiCambio"].ToObject<Dictionary<string, double>>();
            Assert.Equal(attese, Righe(UtilityRicevute.generaVociRicevuta(evento.ToObject<OggettoEvento>(), tassi)));
        }
    }
}
