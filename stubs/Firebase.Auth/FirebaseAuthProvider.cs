// Stand-in for Firebase.Auth (FirebaseAuthProvider): the sign-in service, kept in files under
// $SELNONIX_DATA (read and written on every call):
//   accounts.json         [ { "email": "a@b.it", "password": "secret1", "localId": "abc123" }, ... ]
//                         (seeds may be written by hand in this shape; emails match case-insensitively)
//   auth-tokens.json      { "<token>": "<localId>", ... }  tokens issued at sign-in / sign-up
//   password-resets.json  [ { "email": "a@b.it", "time": "<ISO 8601 UTC>" }, ... ]
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Auth
{
    public class FirebaseAuthProvider
    {
        /// <summary>
        /// The config is ignored: every call reads and writes local files under the data folder
        /// instead of reaching Firebase's sign-in service, so no network is needed.
        /// </summary>
        public FirebaseAuthProvider(FirebaseConfig authConfig)
        {
        }

        public Task<FirebaseAuthLink> SignInWithEmailAndPasswordAsync(string email, string password)
        {
            return Esegui(() =>
            {
                ControllaCredenziali(email, password);
                JObject account = Trova(Leggi("accounts.json", new JArray()), email);
                if (account == null)
                    throw new FirebaseAuthException(AuthErrorReason.EmailNotFound);
                if ((string)account["password"] != password)
                    throw new FirebaseAuthException(AuthErrorReason.WrongPassword);
                return Collega(account);
            });
        }

        public Task<FirebaseAuthLink> CreateUserWithEmailAndPasswordAsync(string email, string password)
        {
            return Esegui(() =>
            {
                ControllaCredenziali(email, password);
                JArray accounts = Leggi("accounts.json", new JArray());
                if (Trova(accounts, email) != null)
                    throw new FirebaseAuthException(AuthErrorReason.EmailExists);
                if (password.Length < 6)
                    throw new FirebaseAuthException(AuthErrorReason.WeakPassword);
                var account = new JObject
                {
                    ["email"] = email.ToLowerInvariant(),
                    ["password"] = password,
                    ["localId"] = Guid.NewGuid().ToString("N").Substring(0, 28)
                };
                accounts.Add(account);
                Scrivi("accounts.json", accounts);
                return Collega(account);
            });
        }

        public Task SendPasswordResetEmailAsync(string email)
        {
            return Esegui(() =>
            {
                if (string.IsNullOrEmpty(email))
                    throw new FirebaseAuthException(AuthErrorReason.MissingEmail);
                if (!EmailValida(email))
                    throw new FirebaseAuthException(AuthErrorReason.InvalidEmailAddress);
                JObject account = Trova(Leggi("accounts.json", new JArray()), email);
                if (account == null)
                    throw new FirebaseAuthException(AuthErrorReason.UnknownEmailAddress);
                JArray richieste = Leggi("password-resets.json", new JArray());
                richieste.Add(new JObject { ["email"] = account["email"], ["time"] = DateTime.UtcNow.ToString("o") });
                Scrivi("password-resets.json", richieste);
                return true;
            });
        }

        public Task<User> GetUserAsync(string firebaseToken)
        {
            return Esegui(() =>
            {
                JObject account = DaToken(firebaseToken);
                return new User { LocalId = (string)account["localId"], Email = (string)account["email"] };
            });
        }

        public Task DeleteUser(string firebaseAuthToken)
        {
            return Esegui(() =>
            {
                JObject account = DaToken(firebaseAuthToken);
                string localId = (string)account["localId"];
                JArray accounts = Leggi("accounts.json", new JArray());
                foreach (JToken a in accounts.Where(a => (string)a["localId"] == localId).ToList())
                    a.Remove();
                Scrivi("accounts.json", accounts);
                JObject token = Leggi("auth-tokens.json", new JObject());
                foreach (JProperty p in token.Properties().Where(p => (string)p.Value == localId).ToList())
                    p.Remove();
                Scrivi("auth-tokens.json", token);
                return true;
            });
        }

        static void ControllaCredenziali(string email, string password)
        {
            if (string.IsNullOrEmpty(email))
                throw new FirebaseAuthException(AuthErrorReason.MissingEmail);
            if (string.IsNullOrEmpty(password))
                throw new FirebaseAuthException(AuthErrorReason.MissingPassword);
            if (!EmailValida(email))
                throw new FirebaseAuthException(AuthErrorReason.InvalidEmailAddress);
        }

        static bool EmailValida(string email)
        {
            return Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
        }

        static JObject Trova(JArray accounts, string email)
        {
            return accounts.OfType<JObject>().FirstOrDefault(a => string.Equals((string)a["email"], email, StringComparison.OrdinalIgnoreCase));
        }

        static FirebaseAuthLink Collega(JObject account)
        {
            // The token is 64 random hex digits that stays valid until its account is deleted,
            // unlike Firebase's ID token, a signed JWT that expires after an hour.
            string token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            JObject token2Id = Leggi("auth-tokens.json", new JObject());
            token2Id[token] = account["localId"];
            Scrivi("auth-tokens.json", token2Id);
            return new FirebaseAuthLink
            {
                FirebaseToken = token,
                User = new User { LocalId = (string)account["localId"], Email = (string)account["email"] }
            };
        }

        static JObject DaToken(string token)
        {
            string localId = token == null ? null : (string)Leggi("auth-tokens.json", new JObject())[token];
            JObject account = Leggi("accounts.json", new JArray()).OfType<JObject>()
                .FirstOrDefault(a => localId != null && (string)a["localId"] == localId);
            if (account == null)
                throw new FirebaseAuthException(AuthErrorReason.Undefined);
            return account;
        }

        static string Percorso(string nome)
        {
            return DatiDispositivo.Percorso(nome);
        }

        static T Leggi<T>(string nome, T vuoto) where T : JToken
        {
            string file = Percorso(nome);
            string testo = File.Exists(file) ? File.ReadAllText(file) : "";
            if (string.IsNullOrWhiteSpace(testo))
                return vuoto;
            using (var reader = new JsonTextReader(new StringReader(testo)) { DateParseHandling = DateParseHandling.None })
            {
                return (T)JToken.ReadFrom(reader);
            }
        }

        static void Scrivi(string nome, JToken contenuto)
        {
            string file = Percorso(nome);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, contenuto.ToString(Formatting.Indented));
        }

        static Task<R> Esegui<R>(Func<R> azione)
        {
            try
            {
                // The work runs synchronously on the caller's thread, and the task is already
                // finished when it is returned. Errors come back as a faulted task rather than
                // being thrown from the call, unlike the library, whose calls wait on the network.
                return Task.FromResult(azione());
            }
            catch (Exception e)
            {
                return Task.FromException<R>(e);
            }
        }
    }
}
