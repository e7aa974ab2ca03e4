using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Content;
using Android.Graphics;
using Rect = Android.Graphics.Rect;
using SelnoNix.Droid;
using SelnoNix.Utility;
using Xamarin.Forms.PlatformConfiguration;

[assembly: ExportRenderer(typeof(MyFrame), typeof(MyFrameRenderer))]

namespace SelnoNix.Droid
{
    public class MyFrameRenderer : FrameRenderer
    {

        public MyFrameRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Same drawing as FrameGialloRenderer, but reads its width, colours and radius from the
        /// static MyFrame values.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {

            Paint paint = new Paint();
            Paint paint2 = new Paint();
            Paint paint3 = new Paint();

            paint.AntiAlias = true;
            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeWidth = (float)(MyFrame.myFrameWidth + 2f);
            paint.Color = MyFrame.myFrameColor.ToAndroid();

            paint2.AntiAlias = true;
            paint2.SetStyle(Paint.Style.Stroke);
            paint2.StrokeWidth = (float)MyFrame.myFrameWidth;
            paint2.Color = MyFrame.myBackgroundColor.ToAndroid();

            paint3.SetStyle(Paint.Style.Stroke);
            paint3.StrokeWidth = (float)4;
            paint3.Color = MyFrame.myBackgroundColor.ToAndroid();

            Rect bounds = new Rect();
            canvas.GetClipBounds(bounds);

            RectF rectF = new RectF();
            rectF.Set(bounds);

            RectF rectF2 = new RectF();
            rectF2.Set(bounds);
            // Inset of stroke width plus 3 per side; a width of 4 gives 7 pixels on each edge.
            rectF2.Top += (int)paint2.StrokeWidth + 3;
            rectF2.Bottom -= (int)paint2.StrokeWidth + 3;
            rectF2.Left += (int)paint2.StrokeWidth + 3;
            rectF2.Right -= (int)paint2.StrokeWidth + 3;

            canvas.DrawRoundRect(rectF, (float)10, (float)10, paint3);
            // The wider border stroke goes first, then the narrower background-coloured stroke
            // covers its middle.
            canvas.DrawRoundRect(rectF2, (float)MyFrame.myCornerRadius, (float)MyFrame.myCornerRadius, paint);
            canvas.DrawRoundRect(rectF2, (float)MyFrame.myCornerRadius, (float)MyFrame.myCornerRadius, paint2);

            base.OnDraw(canvas);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);
        }
    }
}
