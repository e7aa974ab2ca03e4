// Stand-in for Firebase.Auth's types (FirebaseConfig, FirebaseAuthLink, User,
// FirebaseAuthException, AuthErrorReason): only the members the app reads.
using System;

namespace Firebase.Auth
{
    public class FirebaseConfig
    {
        /// <summary>
        /// The key is discarded, whereas the library sends it with every request to the sign-in
        /// service.
        /// </summary>
        public FirebaseConfig(string apiKey)
        {
        }
    }

    public class User
    {
        public string LocalId { get; set; }

        public string Email { get; set; }
    }

    public class FirebaseAuthLink
    {
        public string FirebaseToken { get; set; }

        public User User { get; set; }
    }

    public enum AuthErrorReason
    {
        Undefined,
        InvalidEmailAddress,
        EmailNotFound,
        UnknownEmailAddress,
        MissingEmail,
        MissingPassword,
        WrongPassword,
        UserDisabled,
        OperationNotAllowed,
        EmailExists,
        WeakPassword
    }

    public class FirebaseAuthException : Exception
    {
        public FirebaseAuthException(AuthErrorReason reason) : base("Firebase.Auth: " + reason)
        {
            Reason = reason;
        }

        public AuthErrorReason Reason { get; }
    }
}
