// Stand-in for Firebase.Database's streaming (AsObservable + AsObservableCollection): the
// collection starts with the node's children and every later write under the path raises
// Add / Replace / Remove on it, synchronously on the writing thread; another program's write to the file raises them
// on the thread that subscribed (see Albero.Sorveglia).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public class FirebaseObservable<T>
    {
        internal readonly string[] Percorso;

        internal FirebaseObservable(string[] percorso)
        {
            Percorso = percorso;
        }
    }

    public static class ObservableExtensions
    {
        public static ObservableCollection<T> AsObservableCollection<T>(this FirebaseObservable<T> source)
        {
            var osservatore = new Osservatore<T>(source.Percorso);
            osservatore.Aggiorna();
            lock (Albero.Osservatori)
            {
                Albero.Osservatori.Add(osservatore);
            }
            Albero.Sorveglia();
            return osservatore.Collezione;
        }
    }

    internal abstract class Osservatore
    {
        internal string[] Percorso;

        internal abstract void Aggiorna();
    }

    internal sealed class Osservatore<T> : Osservatore
    {
        internal readonly ObservableCollection<T> Collezione = new ObservableCollection<T>();
        readonly List<string> chiavi = new List<string>();
        readonly List<JToken> valori = new List<JToken>();

        internal Osservatore(string[] percorso)
        {
            Percorso = percorso;
        }

        // Compares the node's children with the last ones seen and raises the differences.
        internal override void Aggiorna()
        {
            var figli = Albero.Figli(Albero.Nodo(Albero.Leggi(), Percorso));
            var presenti = new HashSet<string>();
            foreach (var f in figli)
                presenti.Add(f.Key);

            for (int i = chiavi.Count - 1; i >= 0; i--)
            {
                if (!presenti.Contains(chiavi[i]))
                {
                    chiavi.RemoveAt(i);
                    valori.RemoveAt(i);
                    Collezione.RemoveAt(i);
                }
            }
            foreach (var f in figli)
            {
                int i = chiavi.IndexOf(f.Key);
                if (i < 0)
                {
                    T nuovo = f.Value.ToObject<T>();
                    chiavi.Add(f.Key);
                    valori.Add(f.Value);
                    Collezione.Add(nuovo);
                }
                else if (!JToken.DeepEquals(valori[i], f.Value))
                {
                    T nuovo = f.Value.ToObject<T>();
                    valori[i] = f.Value;
                    Collezione[i] = nuovo;
                }
            }
        }
    }
}
