// The data a tester seeds (JOBS.md §5.3): an owner, a collaborator, a venue, a PR user, events
// around now, and the accounts that sign them in.
using System;
using Newtonsoft.Json.Linq;

namespace SelnoNix.Tests
{
    /// <summary>
    /// Builds the seed as JSON. Event times are computed from the current clock, so "tonight" and
    /// "last month" stay true whenever the tests run.
    /// </summary>
    public static class Dati
    {
        /// <summary>
        /// Holds three space-separated parts: an email and a password, which tests also pass to
        /// Accedi, and the key of the matching Proprietari entry in the seed.
        /// </summary>
        public const string Proprietario = "ada@club.it password1 OWN1";
        /// <summary>
        /// Uses the same layout as Proprietario, for the collaborator COL1, which
        /// CollaboratoriLocali links to LOC1.
        /// </summary>
        public const string Collaboratore = "bea@club.it password2 COL1";

        /// <summary>
        /// Turns hours from now into Unix seconds, and negative hours give the past. For example,
        /// Ora(-1) is 3600 seconds before now and Ora(2) is 7200 seconds after.
        /// </summary>
        public static long Ora(double ore) => DateTimeOffset.UtcNow.AddHours(ore).ToUnixTimeSeconds();

        /// <summary>
        /// Every event belongs to LOC1 unless the caller overwrites Locale, and tipo defaults to
        /// all three ticket kinds. The counters nLista 3, nPrevendita 2, nHangover 1, nTavoli 1 and
        /// nTavoliPrenotati 1 are the values the statistics and event-page tests check against.
        /// </summary>
        public static JObject Evento(string nome, double inizioOre, double fineOre, string tipo = "Lista+Prevendita+Tavolo") => new JObject
        {
            ["NomeEvento"] = nome, ["Artista"] = "DJ", ["Descrizione"] = "Serata", ["Locale"] = "LOC1", ["Tipo"] = tipo,
            ["EventoTop"] = "No", ["Genere"] = "Techno", ["InizioEvento"] = Ora(inizioOre), ["FineEvento"] = Ora(fineOre),
            ["Prezzo"] = 15.0, ["PrezzoTavolo"] = 200.0, ["NumeroPrevendite"] = 100, ["NumeroTavoli"] = 10,
            ["PagamentoLocale"] = true, ["DescrizioneTavolo"] = "Tavolo", ["Restrizioni"] = false, ["Eta"] = 18,
            ["DescrizioneRestrizioni"] = "", ["Saldato"] = false, ["ImmagineCopertina"] = "https://img.example/e.jpg",
            ["nPartecipanti"] = 0, ["nLista"] = 3, ["nPrevendita"] = 2, ["nHangover"] = 1, ["nTavoli"] = 1, ["nTavoliPrenotati"] = 1
        };

        // EV1 tonight (from in 2 hours to in 8), EV2 last month, ended.
        public static string Base()
        {
            // Json.NET accepts the single-quoted names and strings written here. Eventi is left
            // out of this literal and added below, because its times have to be computed when Base
            // is called.
            var db = JObject.Parse(@"{
 'Proprietari': {'OWN1': {'Nome':'Ada','Cognome':'Rossi','ImmagineProfilo':'https://img.example/ada.jpg','Cellulare':'333','ID':'OWN1'}},
 'Collaboratori': {'COL1': {'Nome':'Bea','Cognome':'Neri','ImmagineProfilo':'https://img.example/bea.jpg','ID':'COL1'}},
 'Locali': {'LOC1': {'Nome':'Club','Abilitato':true,'Nascosto':false,'Proprietario':'OWN1','Indirizzo':'Via Roma 1','Città':'Torino','Regione':'Piemonte','Cap':'10100','Latitudine':45.07,'Longitudine':7.68,'ColoreFont':'Bianco','ColorePagina':'Arancio','Font':'','Descrizione':'Il club','ImmagineCopertina':'https://img.example/c.jpg','EmailLocale':'info@club.it','Telefono':'011','SitoWeb':'club.it','PaginaFacebook':'club'}},
 'CollaboratoriLocali': {'LOC1': {'COL1': 'A1B2'}},
 'Utenti': {'U1': {'Nome':'Carlo','Cognome':'Bianchi','Email':'c@x.it','ImmagineProfilo':'https://img.example/u1.jpg','Citta':'Torino','Regione':'Piemonte','Compleanno':946684800,'isPR':true,'Privacy':true}},
 'Pr': {'LOC1': {'U1': 'C3D4'}},
 'Lista': {'EV1': {'k1':'U1'}}, 'Prevendita': {'EV1': {'k1':'U1'}}, 'Tavoli': {'EV1': {'k1':'U1'}},
 'BigliettiVenduti': {'U1': {'EV1': {'Prevendita': 2}}},
 'TassiCambio': {'TassoLista50':5,'TassoLista100':4,'TassoLista200':3,'TassoPrevendita50':8,'TassoPrevendita100':7,'TassoPrevendita200':6,'TassoGratuito50':0.5,'TassoGratuito100':0.4,'TassoGratuito200':0.3,'TassoTP5':10,'TassoTP10':9,'TassoTP12':8,'TassoTA5':5,'TassoTA10':4,'TassoTA12':3},
 'Messaggi': {'OWN1': {'U1': {'m1': {'Testo':'Ciao','Mittente':'U1','Tipo':'Testo','Data':1767200000}}}}
}");
            // EV1 runs from 2 to 8 hours ahead. EV2 starts 24 * 30 = 720 hours ago and ends 6
            // hours after that, so it is already over for every test.
            db["Eventi"] = new JObject { ["EV1"] = Evento("Party", 2, 8), ["EV2"] = Evento("Vecchia", -24 * 30, -24 * 30 + 6) };
            // Returns the seed as text, which is the form the Telefono constructor takes. Each
            // call builds a new seed with fresh times.
            return db.ToString();
        }
    }
}
