/*
 * A Frame subclass holding static style values: a 3-unit border width, a 10-unit corner radius, a
 * #CCCC00 border and a transparent background.
 */
using Xamarin.Forms;

namespace SelnoNix.Utility
{
    public class Frame_AvvertenzaGiallo : Frame
    {
        public Frame_AvvertenzaGiallo()
        {
        }
        
        public static float myFrameWidth = 3;
        public static float myCornerRadius = 10;
        public static Color myFrameColor = Color.FromHex("#CCCC00");
        public static Color myBackgroundColor = Color.Transparent;
    }
}
