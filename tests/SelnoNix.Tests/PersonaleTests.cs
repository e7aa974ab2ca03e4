// A venue's staff (JOBS.md J21-J23): the PR and collaborator lists, adding and removing staff.
using Newtonsoft.Json.Linq;
using SelnoNix.Proprietario.Eventi;
using SelnoNix.Proprietario.Gestione_Personale;
using Xamarin.Forms;
using Xunit;

namespace SelnoNix.Tests
{
    public class PersonaleTests
    {
        // The base seed with one more user (U2, not a PR) and one more collaborator (COL2, of no venue).
        static Telefono Telefono()
        {
            // Scrivi runs before Avvia, so U2 and COL2 are in the data the app starts with. The
            // phone comes back already signed in as the owner.
            var telefono = new Telefono(Dati.Base(), Dati.Proprietario);
            telefono.Scrivi("Utenti/U2", JObject.Parse("{'Nome':'Elena','Cognome':'Gialli','Email':'e@x.it','ImmagineProfilo':'https://img.example/u2.jpg','Citta':'Torino','Compleanno':946684800}"));
            telefono.Scrivi("Collaboratori/COL2", JObject.Parse("{'Nome':'Dino','Cognome':'Verdi','ImmagineProfilo':'https://img.example/dino.jpg','ID':'COL2'}"));
            telefono.Avvia();
            telefono.Accedi("ada@club.it", "password1");
            return telefono;
        }

        // The venue's page: menu "Locali", the venue, then "Dipendenti" (row 2).
        static string ApriDipendenti(Telefono telefono) =>
            telefono.Esegui("menu", "select listView 1", "select LocaliList 0", "select listaParametri 2");

        // The user pulls the list down.
        static string Ricarica(Telefono telefono) => telefono.Esegui("refresh listaDipendenti");

        [Fact]
        public void ListaDipendentiMostraIDueSegmentiSiRicaricaEApreIlProfilo()
        {
            using (var telefono = Telefono())
            {
                string schermo = ApriDipendenti(telefono);
                Assert.IsType<ListaDipendenti>(telefono.Pagina);
                // Segment 0 lists LOC1's PRs, which in the seed is only U1; segment 1 lists its
                // collaborators, only COL1.
                Assert.Contains("listaDipendenti: ListView 1 rows", schermo);
                Assert.Contains("[0] Carlo | Bianchi", schermo);
                Assert.Contains("[0] Bea | Neri", telefono.Esegui("segment SegmentControl 1"));

                // Links written elsewhere appear on refresh.
                telefono.Scrivi("CollaboratoriLocali/LOC1/COL2", "E5F6");
                // COL2 was linked outside the app, so it appears as row 1 only after the refresh.
                schermo = Ricarica(telefono);
                Assert.Contains("[1] Dino | Verdi", schermo);
                Assert.False(telefono.Vista<ListView>("listaDipendenti").IsRefreshing);

                // A refresh whose download fails says so and stops spinning.
                telefono.Scrivi("Pr/LOC1", "rotto");
                // Replacing the Pr/LOC1 object with a string makes the download fail. The alert
                // must tell the user to check the connection, and the spinner must stop.
                Ricarica(telefono);
                Assert.Contains("Controlla la connessione", telefono.Avviso);
                Assert.False(telefono.Vista<ListView>("listaDipendenti").IsRefreshing);

                // Row 1 is COL2 from the earlier refresh, and the Anteprima answer opens its
                // profile page.
                schermo = telefono.Esegui("select listaDipendenti 1", "answer Anteprima");
                Assert.IsType<PaginaUtente>(telefono.Pagina);
                Assert.Contains("NomeUtente: Label \"Dino Verdi\"", schermo);
            }
        }

        /// <summary>
        /// Segment 0 adds a PR (U2) and segment 1 a collaborator (COL2). The search "eLe" shows
        /// that matching ignores case.
        /// </summary>
        [Theory]
        [InlineData(0, "eLe", "Elena Gialli", "Pr/LOC1/U2", "[1] Elena | Gialli")]
        [InlineData(1, "dino", "Dino Verdi", "CollaboratoriLocali/LOC1/COL2", "[1] Dino | Verdi")]
        public void AggiungereUnDipendenteLoCollegaAlLocale(int segmento, string cerca, string nome, string legame, string riga)
        {
            using (var telefono = Telefono())
            {
                ApriDipendenti(telefono);
                // The add page must open without an error and list only candidates not yet linked
                // to LOC1, which leaves U2 or COL2.
                string schermo = telefono.Esegui("tap Aggiungi", "segment seg_control_dipendenti " + segmento);
                Assert.IsType<AggiungiDipendenti>(telefono.Pagina);
                Assert.DoesNotContain("Errore", telefono.Avviso);
                // Only who is not yet linked is a candidate.
                Assert.Contains("listaDipendenti: ListView 1 rows", schermo);
                Assert.DoesNotContain("Carlo", schermo);
                Assert.DoesNotContain("Bea", schermo);

                // A search with no match empties the list before the real search.
                telefono.Esegui("type Ricerca zzz");
                Assert.Contains("listaDipendenti: ListView 0 rows", telefono.Esegui("screen"));
                telefono.Esegui("type Ricerca " + cerca, "select listaDipendenti 0");
                Assert.Contains("Aggiungere " + nome + " ai propri dipendenti?", telefono.Avviso);
                schermo = telefono.Esegui("answer Si");

                Assert.Contains(nome + " è stato aggiunto con successo", telefono.Avviso);
                Assert.Contains("listaDipendenti: ListView 0 rows", schermo);
                JObject db = telefono.Database;
                // The new link must hold a 36-character uppercase GUID string. Adding a PR also
                // sets Utenti/U2/isPR, while adding a collaborator leaves it not true.
                Assert.Matches("^[0-9A-F-]{36}$", (string)db.SelectToken(legame.Replace('/', '.')));
                Assert.Equal(segmento == 0, (bool?)db.SelectToken("Utenti.U2.isPR") == true);

                // Back on the staff page the new row shows at once, and it is still there after a
                // refresh.
                schermo = telefono.Esegui("back", "segment SegmentControl " + segmento);
                Assert.Contains(riga, schermo);
                Assert.Contains(riga, Ricarica(telefono));
            }
        }

        /// <summary>
        /// Firing deletes only the link under LOC1; the user and collaborator records stay.
        /// </summary>
        [Theory]
        [InlineData(0, "Pr.LOC1.U1", "Carlo")]
        [InlineData(1, "CollaboratoriLocali.LOC1.COL1", "Bea")]
        public void LicenziareToglieIlLegameColLocale(int segmento, string legame, string nome)
        {
            using (var telefono = Telefono())
            {
                ApriDipendenti(telefono);
                // The confirmation names the person, and answering Licenzia empties the segment.
                telefono.Esegui("segment SegmentControl " + segmento, "select listaDipendenti 0");
                Assert.Contains(nome, telefono.Avviso);
                string schermo = telefono.Esegui("answer Licenzia");

                Assert.Contains("listaDipendenti: ListView 0 rows", schermo);
                Assert.Null(telefono.Database.SelectToken(legame));
                Assert.NotNull(telefono.Database.SelectToken("Utenti.U1"));
                Assert.NotNull(telefono.Database.SelectToken("Collaboratori.COL1"));
                Assert.DoesNotContain(nome, Ricarica(telefono));
            }
        }
    }
}
