// Stand-in for Plugin.FirebasePushNotification (CrossFirebasePushNotification): the device's push registration; the token is made once and kept in $SELNONIX_DATA/push-token.txt.
using System;
using System.IO;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new PushNotificationDevice();
    }

    internal class PushNotificationDevice : IFirebasePushNotification
    {
        // Nothing on this device sends notifications, so the event is only subscribed to.
#pragma warning disable CS0067
        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;
#pragma warning restore CS0067

        public string Token
        {
            // Never null here: a missing file gets a new token at once. The plugin's token comes
            // from the push service's registration instead.
            get
            {
                string file = DatiDispositivo.Percorso("push-token.txt");
                if (File.Exists(file))
                {
                    return File.ReadAllText(file).Trim();
                }
                string token = "push-" + Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, token);
                return token;
            }
        }
    }
}

namespace Plugin.FirebasePushNotification.Abstractions
{
    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
    }

    public interface IFirebasePushNotification
    {
        string Token { get; }
        event FirebasePushNotificationDataEventHandler OnNotificationReceived;
    }
}
