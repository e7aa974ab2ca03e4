// Stand-in for Firebase.Database.Query (ChildQuery and its calls): a path in the local tree;
// reads and writes go to $SELNONIX_DATA/database.json and complete synchronously.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Firebase.Database.Query
{
    public class ChildQuery
    {
        internal readonly string[] Percorso;

        internal ChildQuery(string[] percorso)
        {
            Percorso = percorso;
        }

        public ChildQuery Child(string path)
        {
            return new ChildQuery(Percorso.Concat(path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        public Task<IReadOnlyCollection<FirebaseObject<T>>> OnceAsync<T>()
        {
            return Esegui<IReadOnlyCollection<FirebaseObject<T>>>(() =>
                Albero.Figli(Albero.Nodo(Albero.Leggi(), Percorso))
                    .Select(f => new FirebaseObject<T>(f.Key, f.Value.ToObject<T>()))
                    .ToList());
        }

        public Task<T> OnceSingleAsync<T>()
        {
            return Esegui(() =>
            {
                JToken nodo = Albero.Nodo(Albero.Leggi(), Percorso);
                return nodo == null ? default(T) : nodo.ToObject<T>();
            });
        }

        public Task PutAsync<T>(T obj)
        {
            return Esegui(() =>
            {
                Albero.Scrivi(Percorso, Albero.Parse(JsonConvert.SerializeObject(obj)));
                return true;
            });
        }

        public Task DeleteAsync()
        {
            return Esegui(() =>
            {
                Albero.Scrivi(Percorso, null);
                return true;
            });
        }

        public FirebaseObservable<T> AsObservable<T>()
        {
            return new FirebaseObservable<T>(Percorso);
        }

        Task<R> Esegui<R>(Func<R> azione)
        {
            try
            {
                return Task.FromResult(azione());
            }
            catch (Exception e)
            {
                // The stub's FirebaseException carries only this message and the cause. The
                // library's exception also holds the request URL, request data, response data and
                // status code.
                return Task.FromException<R>(new FirebaseException("Firebase.Database " + string.Join("/", Percorso) + ": " + e.Message, e));
            }
        }
    }
}
