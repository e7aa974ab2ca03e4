// Stand-in for Android.Views (View), Android.Widget (FrameLayout) and Android.Util (DisplayMetrics): the view a renderer
// is (Draw hands its canvas to OnDraw), the layout FrameRenderer derives from, and the screen metrics of this device.
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
    public class View
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public void Draw(Canvas canvas)
        {
            OnDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }
    }
}

namespace Android.Widget
{
    public class FrameLayout : Views.View
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }
}

namespace Android.Util
{
    // A 1080x1920 phone at density 3 (xxhdpi): 360x640 dp.
    public class DisplayMetrics
    {
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Density { get; set; } = 3f;
    }
}
