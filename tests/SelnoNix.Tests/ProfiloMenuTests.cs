/*
 * Drives the owner's profile page and side menu through Telefono's scripted screen commands, then
 * checks both the screen text and the JSON database file. All tests except the push-token one
 * build their phone with Proprietaria, which adds a second, blocked venue and signs the owner in.
 * Commands then go through Esegui in the order a user would tap them. A dialog's answer is queued
 * with "answer" before the action that raises that dialog. Assertions read DeviceScreen's last
 * dialog and visible page and re-read the database, and each phone is disposed when its using
 * block ends.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Plugin.FirebasePushNotification;
using SelnoNix.Droid;
using SelnoNix.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace SelnoNix.Tests
{
    public class ProfiloMenuTests
    {
        // The owner signed in, on the events page; a second venue of hers is blocked.
        static Telefono Proprietaria()
        {
            var telefono = new Telefono(Dati.Base(), Dati.Proprietario);
            // LOC2 has Abilitato false and the signed-in owner as Proprietario, so the profile
            // must count two venues and label this one blocked. It is written before Avvia, so it
            // is already in the database file when the app starts.
            telefono.Scrivi("Locali/LOC2", new JObject { ["Nome"] = "Bar", ["Abilitato"] = false, ["Nascosto"] = false, ["Proprietario"] = "OWN1",
                ["Indirizzo"] = "Via Po 2", ["Città"] = "Torino", ["Regione"] = "Piemonte", ["ColoreFont"] = "Bianco", ["ColorePagina"] = "Blu",
                ["Font"] = "", ["ImmagineCopertina"] = "https://img.example/b.jpg" });
            telefono.Avvia();
            telefono.Accedi("ada@club.it", "password1");
            return telefono;
        }

        /// <summary>
        /// Opens the side menu and taps its lowercase immagineProfilo. On the profile page itself
        /// the image is named ImmagineProfilo, which is the name the photo tests tap instead.
        /// </summary>
        static string Profilo(Telefono telefono) => telefono.Esegui("menu", "tap immagineProfilo");

        [Fact]
        public void IlProfiloMostraNomeFotoEILocaliEApreIlLocale()
        {
            using (var telefono = Proprietaria())
            {
                string schermo = Profilo(telefono);
                Assert.IsType<Proprietario.Profilo>(telefono.Pagina);
                Assert.Contains("name_label: Label \"Ada Rossi\"", schermo);
                Assert.Contains("ImmagineProfilo: CachedImage https://img.example/ada.jpg", schermo);
                // LOC1 from the base seed plus LOC2 from Proprietaria: index 0 is the enabled Club
                // and index 1 the blocked Bar.
                Assert.Contains("label_contatori: Label \"2 Locali\"", schermo);
                Assert.Contains("[0] Club (Abilitato)", schermo);
                Assert.Contains("[1] Bar (Bloccato)", schermo);

                // Selecting row 0 must open that venue's page, whose title label shows the venue
                // name.
                schermo = telefono.Esegui("select list_locali 0");
                Assert.IsType<Proprietario.Locali.PaginaLocale>(telefono.Pagina);
                Assert.Contains("nome_locale_lbl: Label \"Club\"", schermo);
            }
        }

        [Fact]
        public void LaFotoDallaGalleriaECaricataESiVedeNelProfiloENelMenu()
        {
            using (var telefono = Proprietaria())
            {
                // Puts a file in the gallery folder, so that answering Libreria in the picker
                // dialog has a photo to upload.
                telefono.Foto();
                Profilo(telefono);
                // Libreria is queued before the tap because the tap is what raises the choice
                // dialog.
                string schermo = telefono.Esegui("tap ImmagineProfilo", "answer Libreria");

                // The upload goes under the data folder at storage/Proprietari/<owner
                // id>/ImmagineProfilo/ImmagineProfilo. The node's ImmagineProfilo must equal that
                // file's absolute file URI.
                string file = telefono.Percorso("storage/Proprietari/OWN1/ImmagineProfilo/ImmagineProfilo");
                Assert.True(File.Exists(file));
                var nodo = telefono.Database["Proprietari"]["OWN1"];
                string url = (string)nodo["ImmagineProfilo"];
                Assert.Equal(new System.Uri(file).AbsoluteUri, url);
                // Nome and token are still present, which shows that only the image field was
                // changed and the owner node was not replaced as a whole.
                Assert.Equal("Ada", (string)nodo["Nome"]);
                Assert.NotNull(nodo["token"]);
                Assert.Contains("ImmagineProfilo: CachedImage " + url, schermo);

                // The menu is built from the owner's node at the next sign-in.
                telefono.Esegui("menu", "select listView 6", "tap btn_login");
                Assert.Contains("immagineProfilo: CachedImage " + url, telefono.Esegui("menu"));
            }
        }

        [Theory]
        [InlineData(true, "Indietro")]
        [InlineData(false, "Libreria")]
        public void SenzaFotoScelteIlProfiloNonCambia(bool foto, string risposta)
        {
            using (var telefono = Proprietaria())
            {
                // In the first row a photo exists but the user answers Indietro; in the second,
                // Libreria is chosen with no gallery file. In both, the URL stays the seeded one
                // and no storage folder is created.
                if (foto)
                    telefono.Foto();
                Profilo(telefono);
                string schermo = telefono.Esegui("tap ImmagineProfilo", "answer " + risposta);
                Assert.Contains("ImmagineProfilo: CachedImage https://img.example/ada.jpg", schermo);
                Assert.Equal("https://img.example/ada.jpg", (string)telefono.Database["Proprietari"]["OWN1"]["ImmagineProfilo"]);
                Assert.False(Directory.Exists(telefono.Percorso("storage")));
            }
        }

        [Fact]
        public void LaSegnalazioneESalvataConLEmailDellAccount()
        {
            using (var telefono = Proprietaria())
            {
                Profilo(telefono);
                telefono.Esegui("tap Segnala un problema");
                Assert.IsType<Proprietario.SegnalaUnProblema>(telefono.Pagina);
                // On success the app shows the alert and returns to the profile page. It also
                // writes exactly one entry under SegnalazioniProblemi with a generated key, which
                // Assert.Single reads back.
                string schermo = telefono.Esegui("type Motivo Errore", "type Descrizione La pagina non si apre", "tap Invia");

                Assert.StartsWith("[alert] Segnalazione Inviata", telefono.Avviso);
                Assert.IsType<Proprietario.Profilo>(telefono.Pagina);
                Assert.Contains("name_label: Label \"Ada Rossi\"", schermo);
                var segnalazioni = (JObject)telefono.Database["SegnalazioniProblemi"];
                var segnalazione = Assert.Single(segnalazioni.Properties()).Value;
                Assert.Equal("OWN1", (string)segnalazione["Segnalante"]);
                Assert.Equal("Errore", (string)segnalazione["Motivo"]);
                Assert.Equal("La pagina non si apre", (string)segnalazione["Descrizione"]);
                // Email and Segnalante come from the signed-in account, not from the typed fields.
                Assert.Equal("ada@club.it", (string)segnalazione["Email"]);
                // Data is read as a long and only has to fall between the Dati.Ora(-14) and
                // Dati.Ora(14) bounds, not match an exact value.
                Assert.InRange((long)segnalazione["Data"], Dati.Ora(-14), Dati.Ora(14));
            }
        }

        [Theory]
        [InlineData("", "La pagina non si apre")]
        [InlineData("Errore", "")]
        public void UnaSegnalazioneIncompletaNonParte(string motivo, string descrizione)
        {
            using (var telefono = Proprietaria())
            {
                Profilo(telefono);
                // One row leaves Motivo empty and the other leaves Descrizione empty. Typing an
                // empty string still issues the type command.
                telefono.Esegui("tap Segnala un problema", "type Motivo " + motivo, "type Descrizione " + descrizione, "tap Invia");
                Assert.StartsWith("[alert] Campi Incompleti", telefono.Avviso);
                Assert.IsType<Proprietario.SegnalaUnProblema>(telefono.Pagina);
                // When the check fails, no SegnalazioniProblemi node is written at all, not even
                // an empty one.
                Assert.Null(telefono.Database["SegnalazioniProblemi"]);
            }
        }

        [Theory]
        [InlineData("yes", "Si", true)]
        [InlineData("no", "Indietro", false)]
        public void IlTastoIndietroSuiEventiChiedeSeUscire(string risposta, string bottone, bool chiusa)
        {
            using (var telefono = Proprietaria())
            {
                Assert.IsType<ChiudiApplicazione>(DependencyService.Get<ExitApp>());
                // The answer must be queued before back, because back raises the exit
                // confirmation. The recorded dialog text ends with the button that was pressed.
                telefono.Esegui("answer " + risposta, "back");
                Assert.Equal("[alert] Sei sicuro di voler uscire da SelnoNix? [Si] [Indietro] -> " + bottone, telefono.Avviso);
                // In these two rows AppClosed is true only after Si, and the visible page stays
                // EventView in both.
                Assert.Equal(chiusa, DeviceScreen.AppClosed);
                Assert.IsType<Proprietario.Eventi.EventView>(telefono.Pagina);
            }
        }

        [Theory]
        [InlineData("ada@club.it", "password1", "Proprietari/OWN1")]
        [InlineData("bea@club.it", "password2", "Collaboratori/COL1")]
        public void IlTokenPushESalvatoNelNodoDellUtente(string email, string password, string nodo)
        {
            // Built directly rather than through Proprietaria, so that both accounts exist and
            // either one can sign in.
            using (var telefono = new Telefono(Dati.Base(), Dati.Proprietario, Dati.Collaboratore))
            {
                telefono.Avvia();
                Assert.True(FirebasePushNotificationManager.IsInitialized);
                Assert.Equal("DefaultChannel", FirebasePushNotificationManager.DefaultNotificationChannelId);
                // The token the push plugin produced at start is read from push-token.txt before
                // sign-in, and it must then appear under the signing-in user's node.
                string token = File.ReadAllText(telefono.Percorso("push-token.txt")).Trim();
                telefono.Accedi(email, password);
                // The slash path becomes a JSON path; for example, Collaboratori/COL1 becomes
                // Collaboratori.COL1.token.
                Assert.Equal(token, (string)telefono.Database.SelectToken(nodo.Replace('/', '.') + ".token"));
            }
        }

        [Theory]
        [InlineData(0, null, "[EventView]")]
        [InlineData(1, "select LocaliList 0", "[PaginaLocale]")]
        [InlineData(2, "select LocaliList 0", "[StatisticheLocali]")]
        [InlineData(3, null, "[ListaRicevuta]")]
        [InlineData(4, null, "[MessagesView]")]
        [InlineData(5, null, "== popup SelezioneScanner")]
        [InlineData(6, null, "== MainPage")]
        public void OgniVoceDelMenuApreLaSuaPagina(int voce, string poi, string pagina)
        {
            using (var telefono = Proprietaria())
            {
                // Leaving the events page first forces item 0 to navigate back to EventView.
                // Otherwise it would pass simply because the app already starts there.
                telefono.Esegui("menu", "select listView 1");
                string schermo = telefono.Esegui("menu", "select listView " + voce);
                // Items 1 and 2 first show a venue list, so row 0 of LocaliList is selected to
                // reach the page under test.
                if (poi != null)
                    schermo = telefono.Esegui(poi);
                Assert.Contains(pagina, schermo);
            }
        }

        [Fact]
        public void LaPaginaEventoDisegnaLeSueCorniciConIRendererRegistrati()
        {
            using (var telefono = Proprietaria())
            {
                // Opens the first event. Its frames must be drawn by the registered renderers with
                // the colours, stroke widths and corner radii given.
                string schermo = telefono.Esegui("select lista_eventi 0");
                Assert.Contains("frame_data: MyFrame (rounded rect #FFF5F5F5, stroke 3, radius 12)", schermo);
                Assert.Contains("Frame_AvvertenzaGiallo: Frame_AvvertenzaGiallo (rounded rect #FFCCCC00, stroke 5, radius 10)", schermo);
            }
        }
    }
}
