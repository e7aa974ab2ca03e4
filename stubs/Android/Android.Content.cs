// Stand-in for Android.Content (Context, Intent) and Android.Content.PM (ConfigChanges, ScreenOrientation, Permission):
// the types the head and the plug-in calls pass around; values as Android defines them.
using System;

namespace Android.Content
{
    public abstract class Context
    {
    }

    public class Intent
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1,
        Locked = 14
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}
