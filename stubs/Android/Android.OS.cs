// Stand-in for Android.OS (Bundle, Build.VERSION.SdkInt): the saved state the lifecycle passes (none here) and the
// device's Android version (API 29, Android 10).
namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        O = 26,
        P = 28,
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }
}
