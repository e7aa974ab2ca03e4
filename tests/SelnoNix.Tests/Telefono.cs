// The phone the tests drive: a fresh $SELNONIX_DATA with the data a job needs, the app started as
// example/ starts it (MainApplication, then MainActivity), and the device's screen calls.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Runtime;
using Firebase.Database;
using Newtonsoft.Json.Linq;
using SelnoNix.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelnoNix.Tests
{
    /// <summary>
    /// Environment variables and static fields are shared by the whole process. The assembly
    /// attribute above therefore turns off parallel tests, so only one phone runs at a time.
    /// </summary>
    public sealed class Telefono : IDisposable
    {
        public string Cartella { get; }

        // database: the JSON tree; account: "email password uid" each.
        public Telefono(string database = null, params string[] account)
        {
            Cartella = Path.Combine(Path.GetTempPath(), "selnonix-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Cartella);
            Environment.SetEnvironmentVariable("SELNONIX_DATA", Cartella);
            // Cleared so that a position set by an earlier test through ApriScanner does not carry
            // over.
            Environment.SetEnvironmentVariable("SELNONIX_POSITION", null);
            FirebaseClient.ResetObservers();
            // Sets MainPage's private static prima_volta back to true by reflection, so every
            // phone starts as a first launch.
            typeof(SelnoNix.Login.MainPage).GetField("prima_volta", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, true);
            // Reset to true for every phone; tests that need it false set it after construction.
            SelnoNix.Utility.Funzioni.BETA = true;
            // Without a database no file is written, and Database then returns an empty JObject.
            if (database != null)
                File.WriteAllText(Percorso("database.json"), database);
            // Each account string is split on single spaces into email, password and localId. A
            // string with fewer than three parts throws, and no accounts gives an empty array.
            File.WriteAllText(Percorso("accounts.json"), new JArray(account.Select(a => a.Split(' ')).Select(a =>
                new JObject { ["email"] = a[0], ["password"] = a[1], ["localId"] = a[2] })).ToString());
        }

        public string Percorso(string nome) => Path.Combine(Cartella, nome);

        // What Android does when the user opens the app.
        public string Avvia()
        {
            new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
            Activity.Launch<MainActivity>();
            return DeviceScreen.Screen();
        }

        // Runs the commands in order; returns what the screen shows after the last one.
        public string Esegui(params string[] comandi)
        {
            string schermo = "";
            foreach (string comando in comandi)
                schermo = DeviceScreen.Execute(comando);
            return schermo;
        }

        public string Accedi(string email, string password) =>
            Esegui("type email_field " + email, "type password_field " + password, "tap btn_login");

        /// <summary>
        /// Re-reads the file on every access and returns a new object. Changes made to it are saved
        /// only by passing it to Scrivi.
        /// </summary>
        public JObject Database => File.Exists(Percorso("database.json")) ? JObject.Parse(File.ReadAllText(Percorso("database.json"))) : new JObject();

        public void Scrivi(string percorso, JToken valore)
        {
            JObject db = Database;
            JObject nodo = db;
            string[] parti = percorso.Split('/');
            // Creates missing intermediate objects on the way. A non-object value already on the
            // path makes the cast throw. For example, "Eventi/EV4/Locale" walks Eventi and EV4,
            // then sets Locale.
            foreach (string parte in parti.Take(parti.Length - 1))
                nodo = (JObject)(nodo[parte] ?? (nodo[parte] = new JObject()));
            // The last path part is replaced wholesale, and the whole file is rewritten.
            nodo[parti.Last()] = valore;
            File.WriteAllText(Percorso("database.json"), db.ToString());
        }

        public void Foto(string nome = "foto.png")
        {
            Directory.CreateDirectory(Percorso("gallery"));
            // Writes a fixed eight-byte file into the gallery folder; the default name is
            // foto.png.
            File.WriteAllBytes(Path.Combine(Percorso("gallery"), nome), new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        }

        public T Vista<T>(string nome) where T : Element => (T)DeviceScreen.FindView(nome);

        public Page Pagina => DeviceScreen.VisiblePage;

        /// <summary>
        /// Returns an empty string when no dialog was shown, so StartsWith and Contains checks
        /// still run.
        /// </summary>
        public string Avviso => DeviceScreen.LastDialog?.ToString() ?? "";

        public void Dispose()
        {
            // IOException is ignored, for example for a file still in use, so the folder may be
            // left behind.
            try { Directory.Delete(Cartella, true); } catch (IOException) { }
        }
    }
}
