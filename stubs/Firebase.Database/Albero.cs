// Stand-in for the Firebase Realtime Database server: one JSON tree kept in
// $SELNONIX_DATA/database.json (missing file = empty tree), re-read and rewritten on every call,
// plus the live observers that writes notify: this process's own writes, and another program's writes to the file (a
// FileSystemWatcher, started by the first observer, runs them through that observer's thread's queue, the main thread's).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    internal static class Albero
    {
        internal static readonly List<Osservatore> Osservatori = new List<Osservatore>();
        static FileSystemWatcher sentinella;
        // The file's text as this process last wrote or noticed it.
        static string visto;

        static string File()
        {
            return DatiDispositivo.Percorso("database.json");
        }

        internal static JToken Parse(string testo)
        {
            using (var reader = new JsonTextReader(new StringReader(testo)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        internal static JToken Leggi()
        {
            return Radice(Testo());
        }

        // The file's text, null when there is no file.
        static string Testo()
        {
            string file = File();
            return System.IO.File.Exists(file) ? System.IO.File.ReadAllText(file) : null;
        }

        static JToken Radice(string testo)
        {
            return string.IsNullOrWhiteSpace(testo) ? new JObject() : Parse(testo);
        }

        internal static JToken Nodo(JToken radice, string[] percorso)
        {
            JToken t = radice;
            foreach (string s in percorso)
            {
                if (t is JObject o)
                    t = o[s];
                else if (t is JArray a && int.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out int i) && i < a.Count)
                    t = a[i];
                else
                    return null;
                if (t == null)
                    return null;
            }
            if (t.Type == JTokenType.Null || (t is JContainer c && !c.HasValues))
                return null;
            return t;
        }

        // Children in Firebase's key order: integer keys first by value, then the others ordinally.
        internal static List<KeyValuePair<string, JToken>> Figli(JToken nodo)
        {
            var figli = new List<KeyValuePair<string, JToken>>();
            if (nodo is JObject o)
                figli.AddRange(o.Properties().Select(p => new KeyValuePair<string, JToken>(p.Name, p.Value)));
            else if (nodo is JArray a)
                figli.AddRange(a.Select((v, i) => new KeyValuePair<string, JToken>(i.ToString(CultureInfo.InvariantCulture), v)));
            figli.RemoveAll(f => f.Value.Type == JTokenType.Null);
            figli.Sort((x, y) => ConfrontaChiavi(x.Key, y.Key));
            return figli;
        }

        static int ConfrontaChiavi(string a, string b)
        {
            bool ia = ComeIntero(a, out int x), ib = ComeIntero(b, out int y);
            if (ia && ib)
                return x.CompareTo(y);
            if (ia != ib)
                return ia ? -1 : 1;
            return string.CompareOrdinal(a, b);
        }

        static bool ComeIntero(string s, out int n)
        {
            return int.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n)
                && n.ToString(CultureInfo.InvariantCulture) == s;
        }

        // Writes valore (null = remove) at percorso, saves the file and notifies the observers: all of them when another
        // program changed the file since this process last saw it.
        internal static void Scrivi(string[] percorso, JToken valore)
        {
            string testo = Testo();
            bool esterno = visto != null && testo != null && testo != visto;
            JToken radice = Imposta(Radice(testo), percorso, 0, Pulisci(valore)) ?? new JObject();
            string file = File();
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            visto = radice.ToString(Formatting.Indented);
            System.IO.File.WriteAllText(file, visto);
            Notifica(esterno ? null : percorso);
        }

        // Runs the observers of the paths percorso touches (all of them for null).
        static void Notifica(string[] percorso)
        {
            Osservatore[] copia;
            lock (Osservatori)
            {
                copia = Osservatori.ToArray();
            }
            foreach (Osservatore o in copia.Where(o => percorso == null || Prefisso(o.Percorso, percorso) || Prefisso(percorso, o.Percorso)))
            {
                try
                {
                    o.Aggiorna();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Firebase.Database observer " + string.Join("/", o.Percorso) + ": " + e);
                }
            }
        }

        // Watches the data folder's database.json; a change that is not this process's own write runs every observer on
        // the calling thread's context (the main thread's queue on the device).
        internal static void Sorveglia()
        {
            string cartella = Path.GetDirectoryName(File());
            if (sentinella?.Path == cartella)
                return;
            sentinella?.Dispose();
            Directory.CreateDirectory(cartella);
            var contesto = SynchronizationContext.Current ?? new SynchronizationContext();
            sentinella = new FileSystemWatcher(cartella, "database.json");
            FileSystemEventHandler cambiato = (s, e) => contesto.Post(_ => Esterno(), null);
            sentinella.Changed += cambiato;
            sentinella.Created += cambiato;
            sentinella.Renamed += (s, e) => cambiato(s, e);
            sentinella.EnableRaisingEvents = true;
        }

        static void Esterno()
        {
            string testo = Testo();
            if (testo == visto)
                return;
            visto = testo;
            Notifica(null);
        }

        static bool Prefisso(string[] corto, string[] lungo)
        {
            return corto.Length <= lungo.Length && corto.SequenceEqual(lungo.Take(corto.Length));
        }

        static JToken Imposta(JToken nodo, string[] percorso, int i, JToken valore)
        {
            if (i == percorso.Length)
                return valore;
            if (valore == null && !(nodo is JContainer))
                return nodo;
            JObject o = nodo as JObject;
            if (nodo is JArray a)
            {
                o = new JObject();
                for (int k = 0; k < a.Count; k++)
                    if (a[k].Type != JTokenType.Null)
                        o[k.ToString(CultureInfo.InvariantCulture)] = a[k];
            }
            o = o ?? new JObject();
            JToken vecchio = o[percorso[i]];
            JToken figlio = Imposta(vecchio, percorso, i + 1, valore);
            if (figlio == null)
                o.Remove(percorso[i]);
            else if (!ReferenceEquals(figlio, vecchio))
                o[percorso[i]] = figlio;
            return o.HasValues ? o : null;
        }

        // Firebase stores no nulls and no empty objects.
        static JToken Pulisci(JToken t)
        {
            if (t == null || t.Type == JTokenType.Null || t.Type == JTokenType.Undefined)
                return null;
            if (t is JObject o)
            {
                foreach (JProperty p in o.Properties().ToList())
                {
                    JToken v = Pulisci(p.Value);
                    if (v == null)
                        p.Remove();
                    else if (!ReferenceEquals(v, p.Value))
                        p.Value = v;
                }
                return o.HasValues ? o : null;
            }
            if (t is JArray a)
            {
                for (int k = 0; k < a.Count; k++)
                {
                    JToken v = Pulisci(a[k]) ?? JValue.CreateNull();
                    if (!ReferenceEquals(v, a[k]))
                        a[k] = v;
                }
                return a.Any(v => v.Type != JTokenType.Null) ? a : null;
            }
            return t;
        }
    }
}
