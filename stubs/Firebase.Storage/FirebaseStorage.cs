// Stand-in for Firebase.Storage (FirebaseStorage, FirebaseStorageOptions, FirebaseStorageReference):
// PutAsync writes the stream to $SELNONIX_DATA/storage/<path> and gives the file's file:// URI
// as the download URL. The bucket is never contacted.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public class FirebaseStorageOptions
    {
        public Func<Task<string>> AuthTokenAsyncFactory { get; set; }

        public bool ThrowOnCancel { get; set; }
    }

    public class FirebaseStorage
    {
        /// <summary>
        /// The bucket and the options are ignored, including AuthTokenAsyncFactory, which the
        /// library calls to authorise each request.
        /// </summary>
        public FirebaseStorage(string storageBucket, FirebaseStorageOptions options = null)
        {
        }

        public FirebaseStorageReference Child(string childRoot)
        {
            return new FirebaseStorageReference(new string[0]).Child(childRoot);
        }
    }

    public class FirebaseStorageReference
    {
        readonly string[] percorso;

        internal FirebaseStorageReference(string[] percorso)
        {
            this.percorso = percorso;
        }

        public FirebaseStorageReference Child(string name)
        {
            return new FirebaseStorageReference(percorso.Concat(name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        /// <summary>
        /// This returns a plain Task&lt;string&gt; that has already completed, whereas the
        /// library's PutAsync returns a FirebaseStorageTask that reports upload progress.
        /// </summary>
        public Task<string> PutAsync(Stream stream)
        {
            try
            {
                if (stream == null)
                    throw new ArgumentNullException(nameof(stream));
                string file = DatiDispositivo.Percorso(new[] { "storage" }.Concat(percorso).ToArray());
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                using (FileStream uscita = File.Create(file))
                {
                    stream.CopyTo(uscita);
                }
                return Task.FromResult(new Uri(file).AbsoluteUri);
            }
            catch (Exception e)
            {
                return Task.FromException<string>(e);
            }
        }
    }
}
