// Access jobs (issue 6): sign in as owner / collaborator / neither, the sign-in errors, automatic
// sign-in, registration, password reset and log out, driven from the start.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SelnoNix.Collaboratore;
using SelnoNix.Login;
using SelnoNix.Proprietario.Eventi;
using SelnoNix.Proprietario.Menu;
using SelnoNix.Registrazione;
using Xamarin.Forms;
using Xunit;

namespace SelnoNix.Tests
{
    /// <summary>
    /// Each test opens its own Telefono in a using block, seeded with Dati.Base() and, where one is
    /// given, an account that can sign in. It then drives the app with command strings and checks
    /// the shown page, the last alert, the screen text and the files and Database tree the app
    /// wrote.
    /// </summary>
    public class AccessoTests
    {
        const string Carlo = "carlo@x.it password3 U9";

        /// <summary>
        /// Reads the stack again on each use, and the cast throws if MainPage is not a
        /// NavigationPage. Assert.Single on it checks that signing in or out replaced the whole
        /// stack rather than pushing a page onto it.
        /// </summary>
        static Page[] Pila => ((NavigationPage)Application.Current.MainPage).Navigation.NavigationStack.ToArray();

        /// <summary>
        /// Gives an empty string while the account store file does not exist, so Assert.Equal("",
        /// ...) proves that nothing was saved. Otherwise it gives the raw JSON, which the tests
        /// search for the email.
        /// </summary>
        static string Credenziali(Telefono t) => File.Exists(t.Percorso("accountstore.json")) ? File.ReadAllText(t.Percorso("accountstore.json")) : "";

        // The registration form filled as valid, photo from the gallery; the role is chosen first.
        static string[] Modulo(int ruolo, string email = "dino@club.it") => (ruolo == 1 ? new[] { "segment SegControl 1" } : new string[0]).Concat(new[] {
            "tap photo_camera.png", "answer Libreria", "type name_field Dino", "type cognome_field Verdi", "type email_field " + email,
            "type password_field segreto1", "type ripeti_password_field segreto1" }).Concat(ruolo == 0 ? new[] { "type cellulare_field 444" } : new string[0]).ToArray();

        [Fact]
        public void IlProprietarioAccedeAlMenuDeiSuoiEventi()
        {
            using (var t = new Telefono(Dati.Base(), Dati.Proprietario))
            {
                t.Avvia();
                string schermo = t.Accedi("ada@club.it", "password1");
                // The visible page is the EventView, while the stack checked below holds only the
                // menu that contains it.
                Assert.IsType<EventView>(t.Pagina);
                Assert.Contains("Party", schermo);
                Assert.IsType<MasterDetailMenu>(Assert.Single(Pila));
                Assert.Contains("ada@club.it", Credenziali(t));
                // The owner record OWN1 must hold the token that CrossFirebasePushNotification
                // gives, which begins with push-.
                Assert.StartsWith("push-", (string)t.Database["Proprietari"]["OWN1"]["token"]);
            }
        }

        [Fact]
        public void IlCollaboratoreAccedeAllaSuaHome()
        {
            using (var t = new Telefono(Dati.Base(), Dati.Collaboratore))
            {
                t.Avvia();
                string schermo = t.Accedi("bea@club.it", "password2");
                Assert.IsType<Main_page_collaboratore>(t.Pagina);
                // The screen text lists each named view as name: Type "text", which is the shape
                // the Contains checks match.
                Assert.Contains("name_label: Label \"Ciao Bea!\"", schermo);
                Assert.Contains("nome_evento: Label \"Party\"", schermo);
                Assert.IsType<Main_page_collaboratore>(Assert.Single(Pila));
                Assert.Contains("bea@club.it", Credenziali(t));
            }
        }

        [Fact]
        public void UnAccountSenzaRuoloRestaSullaPaginaDiAccesso()
        {
            using (var t = new Telefono(Dati.Base(), Carlo))
            {
                t.Avvia();
                t.Accedi("carlo@x.it", "password3");
                Assert.Contains("Non hai i permessi necessari", t.Avviso);
                Assert.IsType<MainPage>(t.Pagina);
                // A refused sign-in must leave the account store file unwritten.
                Assert.Equal("", Credenziali(t));
            }
        }

        [Theory]
        [InlineData("", "", "Inserisci un indirizzo mail", "Email non valida")]
        [InlineData("ada@club.it", "", "Inserisci una Password!", "Password non valida")]
        [InlineData("adaclub", "x", "Inserisci un indirizzo mail valido", "Email non valida")]
        [InlineData("zz@club.it", "x", "Non esiste un account associato", "Utente non trovato")]
        [InlineData("ada@club.it", "sbagliata", "La password sembra essere errata", "Password errata")]
        public void GliErroriDiAccessoHannoAvvisoEMessaggio(string email, string password, string avviso, string etichetta)
        {
            using (var t = new Telefono(Dati.Base(), Dati.Proprietario))
            {
                t.Avvia();
                string schermo = t.Accedi(email, password);
                Assert.Contains(avviso, t.Avviso);
                Assert.Contains("error_label: Label \"" + etichetta + "\"", schermo);
                Assert.IsType<MainPage>(t.Pagina);
            }
        }

        // A failure that is not the sign-in service's answer (its accounts cannot be read) has an
        // alert too, and the loading popup closes.
        [Fact]
        public void UnGuastoDuranteLAccessoAvvisaEChiudeIlCaricamento()
        {
            using (var t = new Telefono(Dati.Base(), Dati.Proprietario))
            {
                // The broken accounts file is written before Avvia, so it is already unreadable at
                // the first read. The expected alert text differs from every row of the theory
                // above.
                File.WriteAllText(t.Percorso("accounts.json"), "[rotto");
                t.Avvia();
                t.Accedi("ada@club.it", "password1");
                Assert.Contains("Riprova più tardi", t.Avviso);
                Assert.IsType<MainPage>(t.Pagina);
            }
        }

        [Fact]
        public void LeCredenzialiSalvateAccedonoAllaPartenza()
        {
            using (var t = new Telefono(Dati.Base(), Dati.Collaboratore))
            {
                // Only Properties are given, so Username stays null when the account store reads
                // the file. The service key "SelnoNix" has to be the one the app searches, or the
                // start would stay on the sign-in page.
                File.WriteAllText(t.Percorso("accountstore.json"), new JObject { ["SelnoNix"] = new JArray(new JObject {
                    ["Properties"] = new JObject { ["email"] = "bea@club.it", ["password"] = "password2" } }) }.ToString());
                t.Avvia();
                Assert.IsType<Main_page_collaboratore>(t.Pagina);
            }
        }

        [Fact]
        public void LaRegistrazioneSenzaToccareIlRuoloCreaUnProprietario()
        {
            using (var t = new Telefono(Dati.Base()))
            {
                // Foto runs before Avvia, so the gallery already holds a photo when "answer
                // Libreria" picks it.
                t.Foto();
                t.Avvia();
                t.Esegui("tap new_account");
                // Modulo(0) never touches SegControl, so the role stays at its default segment 0,
                // the owner.
                t.Esegui(Modulo(0));
                t.Esegui("tap Avanti");
                Assert.IsType<TerminiCondizioni>(t.Pagina);
                t.Esegui("tap btn_accetta");
                Assert.IsType<EventView>(t.Pagina);
                Assert.IsType<MasterDetailMenu>(Assert.Single(Pila));
                // Takes the only owner record besides OWN1. Single throws if registration created
                // none or more than one.
                var (id, record) = ((JObject)t.Database["Proprietari"]).Properties().Where(p => p.Name != "OWN1").Select(p => (p.Name, p.Value)).Single();
                Assert.Equal("Dino Verdi", (string)record["NomeCompleto"]);
                Assert.Equal("444", (string)record["Cellulare"]);
                // The profile photo lands under storage/Proprietari/<new
                // id>/ImmagineProfilo/ImmagineProfilo, the path given to Firebase.Storage.
                Assert.True(File.Exists(t.Percorso("storage/Proprietari/" + id + "/ImmagineProfilo/ImmagineProfilo")));
                Assert.Contains("dino@club.it", Credenziali(t));
            }
        }

        [Fact]
        public void LaRegistrazioneComeCollaboratoreApreLaSuaHome()
        {
            using (var t = new Telefono(Dati.Base()))
            {
                t.Foto();
                t.Avvia();
                t.Esegui("tap new_account");
                t.Esegui(Modulo(1));
                // Several commands can go in one Esegui call, and they run in order: Avanti opens
                // the terms and btn_accetta accepts them.
                t.Esegui("tap Avanti", "tap btn_accetta");
                Assert.IsType<Main_page_collaboratore>(t.Pagina);
                Assert.Equal("Ciao Dino!", t.Vista<Label>("name_label").Text);
                var record = ((JObject)t.Database["Collaboratori"]).Properties().Single(p => p.Name != "COL1").Value;
                Assert.Equal("Verdi", (string)record["Cognome"]);
                Assert.StartsWith("file://", (string)record["ImmagineProfilo"]);
                // The JObject indexer gives null for a missing key, so this checks that the new ID
                // has no owner record.
                Assert.Null(t.Database["Proprietari"][(string)record["ID"]]);
            }
        }

        // controllaRegistrazione: each case spoils one part of a valid form (no photo: an empty
        // gallery); the terms never open.
        [Theory]
        [InlineData(0, "foto", "Devi impostare un immagine!", null)]
        [InlineData(0, "type name_field ", null, "name_field")]
        [InlineData(0, "type cognome_field ", null, "cognome_field")]
        [InlineData(0, "type email_field dinoclub.it", null, "email_field")]
        [InlineData(0, "type ripeti_password_field altro", "Le password non coincidono!", null)]
        [InlineData(0, "type cellulare_field ", null, "cellulare_field")]
        [InlineData(1, "type password_field ", "Le password non coincidono!", "password_field")]
        public void LaRegistrazioneIncompletaNonApreITermini(int ruolo, string guasto, string avviso, string campoRosso)
        {
            using (var t = new Telefono(Dati.Base()))
            {
                // Only the "foto" case skips Foto, which leaves the gallery empty so that picking
                // gives no photo.
                if (guasto != "foto")
                    t.Foto();
                t.Avvia();
                t.Esegui("tap new_account");
                t.Esegui(Modulo(ruolo));
                // The spoiling command comes after the valid form, so typing name_field with
                // nothing after it overwrites Dino with an empty value. "screen" takes its place
                // in the photo case.
                t.Esegui(guasto == "foto" ? "screen" : guasto, "tap Avanti");
                Assert.IsType<Registrazione_page>(t.Pagina);
                // Rows with a null alert or field skip that check. The last row (collaborator,
                // empty password) expects both the alert and a red password_field.
                if (avviso != null)
                    Assert.Contains(avviso, t.Avviso);
                if (campoRosso != null)
                    Assert.Equal(Color.Red, t.Vista<Entry>(campoRosso).PlaceholderColor);
            }
        }

        /// <summary>
        /// Each row gives the typed address, the expected alert and whether the recovery popup
        /// stays open. Only the existing account closes it. "adaclub.it" and "ada@" are both
        /// invalid, yet they get different messages.
        /// </summary>
        [Theory]
        [InlineData("ada@club.it", "E' stata inviata una mail a: ada@club.it", false)]
        [InlineData("zz@club.it", "Non esiste un account associato", true)]
        [InlineData("adaclub.it", "Inserisci una mail valida.", true)]
        [InlineData("ada@", "Inserisci un indirizzo mail valido", true)]
        public void IlRecuperoPasswordAvvisaDellEsito(string email, string avviso, bool restaAperto)
        {
            using (var t = new Telefono(Dati.Base(), Dati.Proprietario))
            {
                t.Avvia();
                t.Esegui("type email_field " + email, "tap forgotten_password");
                Assert.IsType<SelnoNix.Popup.Recupera_password>(t.Pagina);
                t.Esegui("tap btn_send");
                Assert.Contains(avviso, t.Avviso);
                Assert.Equal(restaAperto, t.Pagina is SelnoNix.Popup.Recupera_password);
            }
        }

        // Log out from the owner menu, right after login and after the flows that rebuild the menu
        // (FormNuovoEvento's back, PaginaEvento's delete, Success_EventoCreato after a new event).
        [Theory]
        [InlineData("")]
        [InlineData("tap CREA|select LocaliList 0|back")]
        [InlineData("select lista_eventi 0|select listaParametri 6")]
        [InlineData("tap CREA|select LocaliList 0|tap BottoneImmagine|answer Libreria|type NomeEvento Festa|type ArtistaEvento DJ|type DescrizioneEvento Bella|date DataInizioEvento DATA|time OrarioInizio 22:00|date DataFineEvento DATA|time OrarioFine 23:30|type PrezzoBiglietto 10|tap Crea|tap Home")]
        public void IlProprietarioEsceDalMenu(string prima)
        {
            using (var t = new Telefono(Dati.Base(), Dati.Proprietario))
            {
                // This is written into the seeded tree before Avvia, so the app reads it at its
                // first load.
                t.Scrivi("Eventi/EV1/Tipo", "Lista");
                t.Foto();
                t.Avvia();
                t.Accedi("ada@club.it", "password1");
                // The date placeholder becomes three days from now in yyyy-MM-dd form. The empty
                // row splits into one empty string, which the filter drops, so no commands run
                // before logging out.
                t.Esegui(prima.Replace("DATA", System.DateTime.Now.AddDays(3).ToString("yyyy-MM-dd")).Split('|').Where(c => c != "").ToArray());
                Assert.IsType<EventView>(t.Pagina);
                // Opens the menu and selects index 6 of listView, which logs out. The screen text
                // is captured after that.
                string schermo = t.Esegui("menu", "select listView 6");
                Assert.IsType<MainPage>(Assert.Single(Pila));
                // After log out, the sign-in page shows the owner's email already filled in.
                Assert.Contains("email_field: Entry \"ada@club.it\"", schermo);
            }
        }

        [Fact]
        public void IlCollaboratoreEsceDallaHome()
        {
            using (var t = new Telefono(Dati.Base(), Dati.Collaboratore))
            {
                t.Avvia();
                t.Accedi("bea@club.it", "password2");
                t.Esegui("tap btn_logout");
                Assert.IsType<MainPage>(Assert.Single(Pila));
                // Logging out leaves the saved account in the store file, unlike the refused
                // sign-in above.
                Assert.Contains("bea@club.it", Credenziali(t));
            }
        }
    }
}
