/*
 * Calls the app's FunzioniFirebase, Funzioni, Memoria and OggettoEvento code directly instead of
 * through the screen. ConDati supplies the database file: a venue LOC2 owned by OWN2, two more
 * events, a collaborator COL2 linked with COL1 to LOC2, and a user flagged isPR. Only the venue
 * and credential tests start the app with Avvia. The other ConDati tests call the functions right
 * after the data is written, and the revenue and distance tests build their inputs with no phone
 * at all.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using SelnoNix.Firebase;
using SelnoNix.Oggetti;
using SelnoNix.Utility;
using Xunit;

namespace SelnoNix.Tests
{
    // The rules of the model, utility and Firebase code, through their own code on the database stand-in.
    public class RegoleTests
    {
        static Telefono ConDati()
        {
            var telefono = new Telefono(Dati.Base());
            telefono.Scrivi("Locali/LOC2", new JObject { ["Nome"] = "Altro", ["Proprietario"] = "OWN2", ["ColorePagina"] = "Blu", ["Indirizzo"] = "" });
            telefono.Scrivi("Eventi/EV3", Dati.Evento("Domani", 26, 30));
            telefono.Scrivi("Eventi/EV4", Dati.Evento("Altrove", 2, 8));
            // EV4 is moved to LOC2 after it is written, so LOC1's event list must leave it out
            // while the list over all venues includes it.
            telefono.Scrivi("Eventi/EV4/Locale", "LOC2");
            telefono.Scrivi("Collaboratori/COL2", new JObject { ["Nome"] = "Dario", ["Cognome"] = "Verdi", ["ID"] = "COL2" });
            // LOC2's collaborator map names both COL2 and COL1, so COL1 ends up linked to two
            // venues.
            telefono.Scrivi("CollaboratoriLocali/LOC2", new JObject { ["COL2"] = "X", ["COL1"] = "Y" });
            telefono.Scrivi("Utenti/U2", new JObject { ["Nome"] = "Elio", ["Cognome"] = "Gialli", ["isPR"] = true });
            return telefono;
        }

        [Fact]
        public void ILocaliSonoQuelliDelProprietarioConIColori()
        {
            using (var telefono = ConDati())
            {
                telefono.Avvia();
                var locali = FunzioniFirebase.getLocaliProprietario("OWN1").Result;
                // Only LOC1 is returned, since LOC2 belongs to OWN2.
                Assert.Equal(new[] { "LOC1" }, locali.Keys);
                Assert.Equal("Club", locali["LOC1"].Nome);
                Assert.Equal(Xamarin.Forms.Color.FromHex("#FF7F00"), locali["LOC1"].colore_primario);
            }
        }

        [Fact]
        public void GliEventiDiUnLocaleEDiPiuLocaliFinisconoPrimaIUltimi()
        {
            using (ConDati())
            {
                // The ids are sorted before comparing, so this check covers membership only, not
                // the returned order.
                Assert.Equal(new[] { "EV1", "EV2", "EV3" }, FunzioniFirebase.eventidaLocale("LOC1").Result.Select(e => e.IDEvento).OrderBy(i => i));
                var locali = FunzioniFirebase.GetId2Locale().Result.Values.ToList();
                var eventi = FunzioniFirebase.eventidaLocali(locali).Result;
                // First the same four names in any order, then fixed positions: Domani (starting
                // in 26 hours) first, the ended Vecchia last, and Party followed by Altrove
                // between them.
                Assert.Equal(new[] { "Domani", "Party", "Altrove", "Vecchia" }.OrderBy(n => n).ToArray(), eventi.Select(e => e.NomeEvento).OrderBy(n => n).ToArray());
                Assert.Equal("Domani", eventi[0].NomeEvento);
                Assert.Equal("Vecchia", eventi.Last().NomeEvento);
                Assert.Equal(new[] { "Party", "Altrove" }, eventi.Skip(1).Take(2).Select(e => e.NomeEvento));
            }
        }

        [Theory]
        [InlineData("Lista")]
        [InlineData("Prevendita")]
        [InlineData("Tavoli")]
        public void IPartecipantiSonoGliUtentiElencati(string nodo)
        {
            using (var telefono = ConDati())
            {
                // This entry points at a user id that has no Utenti node. The result still holds
                // only U1, so ids without a user are skipped in all three lists.
                telefono.Scrivi(nodo + "/EV1/k2", "NESSUNO");
                var lista = nodo == "Lista" ? FunzioniFirebase.GetListaEvento("EV1").Result
                    : nodo == "Prevendita" ? FunzioniFirebase.GetPrevenditaEvento("EV1").Result
                    : FunzioniFirebase.GetUtentiTavoliEvento("EV1").Result;
                Assert.Equal(new[] { "U1" }, lista.Select(u => u.IDutente));
            }
        }

        [Fact]
        public void IPrEICollaboratoriDiUnLocaleEILocaliDiUnCollaboratore()
        {
            using (ConDati())
            {
                Assert.Equal(new[] { "U1" }, FunzioniFirebase.scaricaPrLocale("LOC1").Result.Select(u => u.IDutente));
                // LOC2 has no PR even though U2 carries isPR.
                Assert.Empty(FunzioniFirebase.scaricaPrLocale("LOC2").Result);
                Assert.Equal(new[] { "COL1" }, FunzioniFirebase.CollaboratoriLocale("LOC1").Result.Select(c => c.ID));
                // Sorted so that the comparison does not depend on the order in which the
                // collaborators are returned.
                Assert.Equal(new[] { "COL1", "COL2" }, FunzioniFirebase.CollaboratoriLocale("LOC2").Result.Select(c => c.ID).OrderBy(i => i));
                Assert.Equal(new[] { "LOC1", "LOC2" }, FunzioniFirebase.GetLocaliCollaboratore("COL1").Result.Select(l => l.IDlocale).OrderBy(i => i));
                Assert.Equal(new[] { "LOC2" }, FunzioniFirebase.GetLocaliCollaboratore("COL2").Result.Select(l => l.IDlocale));
            }
        }

        [Fact]
        public void IBigliettiVendutiSonoPerPrEventoETipo()
        {
            using (var telefono = ConDati())
            {
                // Adds four Lista tickets for U1 on EV3, while the two Prevendita tickets on EV1
                // come from the base seed. Each record carries the PR, the event and counts per
                // ticket type.
                telefono.Scrivi("BigliettiVenduti/U1/EV3", new JObject { ["Lista"] = 4 });
                var pr = FunzioniFirebase.scaricaPrLocale("LOC1").Result;
                var venduti = FunzioniFirebase.scaricaBigliettiVenduti(pr).Result;
                Assert.Equal(2, venduti.Single(v => v.IDEvento == "EV1").venduti_tipo["Prevendita"]);
                Assert.Equal(4, venduti.Single(v => v.IDEvento == "EV3").venduti_tipo["Lista"]);
                Assert.All(venduti, v => Assert.Equal("U1", v.IDpr));
            }
        }

        [Theory]
        [InlineData("Lista", false, 45, 1)]
        [InlineData("Lista+Prevendita", false, 90, 3)]
        [InlineData("Lista+Tavolo", false, 245, 2)]
        [InlineData("Lista+Tavolo", true, 445, 3)]
        [InlineData("Lista+Prevendita+Tavolo", true, 490, 5)]
        public void IRicaviEIlGraficoSeguonoIlTipo(string tipo, bool pagamentoLocale, double ricavi, int fette)
        {
            // Counts are 3 Lista, 2 Prevendita, 1 Hangover, 1 table and 1 booked table, at prices
            // 15 and 200. The expected totals decompose as 45 = 3 × 15, 90 = 6 × 15, 245 = 45 +
            // 200, 445 = 45 + 2 × 200 and 490 = 90 + 2 × 200. The slice count depends on Tipo and
            // on PagamentoLocale: Lista+Tavolo gives 2 slices without venue payment and 3 with it.
            var evento = new OggettoEvento { Tipo = tipo, Prezzo = 15, PrezzoTavolo = 200, PagamentoLocale = pagamentoLocale, nLista = 3, nPrevendita = 2, nHangover = 1, nTavoli = 1, nTavoliPrenotati = 1 };
            Assert.Equal(ricavi, evento.ricaviTotaliEvento());
            Assert.Equal(fette, evento.graficoTotale().Length);
        }

        [Fact]
        public void LaDistanzaELeProvinceDelleRegioni()
        {
            // One degree of latitude along one meridian is 111.19 in unit 'K' and 69.09 in unit
            // 'M', each compared to one decimal place.
            Assert.Equal(111.19, Funzioni.Distance(45, 7, 46, 7, 'K'), 1);
            Assert.Equal(69.09, Funzioni.Distance(45, 7, 46, 7, 'M'), 1);
            var dizionario = Funzioni.caricaDizionarioProvincie();
            // 20 regions holding 107 provinces in total, with Torino listed under Piemonte and not
            // under Lombardia.
            Assert.Equal(20, dizionario.Count);
            Assert.Contains(dizionario.Single(r => r.Key.nome == "Piemonte").Value, p => p.nome == "Torino");
            Assert.DoesNotContain(dizionario.Single(r => r.Key.nome == "Lombardia").Value, p => p.nome == "Torino");
            Assert.Equal(107, dizionario.Values.Sum(p => p.Count));
        }

        [Fact]
        public void LeCredenzialiSalvateTornanoEUnNuovoAccountPulisceLaMemoria()
        {
            using (var telefono = new Telefono())
            {
                telefono.Avvia();
                // Before any save, both stored values come back null.
                Assert.Equal(new string[] { null, null }, Funzioni.CaricaCredenziali());
                Memoria.isLoginNewAccount("ada@club.it", "password1");
                Funzioni.SalvaCredenziali("ada@club.it", "password1");
                // Saving again for the same email overwrites the stored password.
                Funzioni.SalvaCredenziali("ada@club.it", "nuova");
                Assert.Equal(new[] { "ada@club.it", "nuova" }, Funzioni.CaricaCredenziali());
                Funzioni.salvaOggettoMemoria("chiave", 1);
                // isLoginNewAccount keeps stored objects when the email matches the saved one and
                // clears them for a different email, as the key chiave shows.
                Memoria.isLoginNewAccount("ada@club.it", "nuova");
                Assert.True(Funzioni.isInMemoria("chiave"));
                Memoria.isLoginNewAccount("bea@club.it", "password2");
                Assert.False(Funzioni.isInMemoria("chiave"));
            }
        }
    }
}
