/*
 * Frame subclass with no behaviour of its own, carrying static style values shared by every
 * instance.
 */
using Xamarin.Forms;

namespace SelnoNix.Utility
{
    public class MyFrame : Frame
    {
        public static float myFrameWidth = 1.0f;
        public static float myCornerRadius = 12.0f;
        public static	Color myFrameColor = Color.WhiteSmoke;
        public static Color myBackgroundColor = Color.Transparent;
        public MyFrame() { }
    }
}
