// Stand-in for Firebase.Database (FirebaseClient, FirebaseOptions, FirebaseObject, FirebaseException):
// the client of the local Realtime Database tree kept by Albero; the URL is never contacted.
using System;
using System.Threading.Tasks;
using Firebase.Database.Query;

namespace Firebase.Database
{
    public class FirebaseClient
    {
        public FirebaseClient(string baseUrl, FirebaseOptions options = null)
        {
        }

        public ChildQuery Child(string resourceName)
        {
            return new ChildQuery(new string[0]).Child(resourceName);
        }

        // Forgets every live observer (tests call it when they switch $SELNONIX_DATA).
        public static void ResetObservers()
        {
            lock (Albero.Osservatori)
            {
                Albero.Osservatori.Clear();
            }
        }
    }

    public class FirebaseOptions
    {
        public Func<Task<string>> AuthTokenAsyncFactory { get; set; }
    }

    public class FirebaseObject<T>
    {
        internal FirebaseObject(string key, T obj)
        {
            Key = key;
            Object = obj;
        }

        public string Key { get; }

        public T Object { get; }
    }

    public class FirebaseException : Exception
    {
        public FirebaseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
