/*
 * Android renderer for MyFrame that draws the same two-tone rounded border as FrameGialloRenderer,
 * reading MyFrame's type-level colours, widths and corner radius, then lets the base frame draw on
 * top.
 */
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

        protected override void OnDraw(Canvas canvas)
        {

            Paint borderPaint = new Paint();
            Paint backgroundPaint = new Paint();
            Paint outlinePaint = new Paint();

            borderPaint.AntiAlias = true;
            borderPaint.SetStyle(Paint.Style.Stroke);
            // The frame-colour stroke is two units wider than the background stroke drawn later on
            // the same rectangle, so one unit of frame colour shows on each side.
            borderPaint.StrokeWidth = MyFrame.myFrameWidth + 2f;
            borderPaint.Color = MyFrame.myFrameColor.ToAndroid();

            backgroundPaint.AntiAlias = true;
            backgroundPaint.SetStyle(Paint.Style.Stroke);
            backgroundPaint.StrokeWidth = MyFrame.myFrameWidth;
            backgroundPaint.Color = MyFrame.myBackgroundColor.ToAndroid();

            // This stroke has no antialiasing. It is a fixed 4-unit, radius-10 stroke that traces
            // the full clip bounds in the background colour.
            outlinePaint.SetStyle(Paint.Style.Stroke);
            outlinePaint.StrokeWidth = 4;
            outlinePaint.Color = MyFrame.myBackgroundColor.ToAndroid();

            Rect bounds = new Rect();
            canvas.GetClipBounds(bounds);

            RectF outlineRect = new RectF();
            outlineRect.Set(bounds);

            RectF borderRect = new RectF();
            borderRect.Set(bounds);
            // The inset is (int)myFrameWidth + 3 per side, so strokes centred on the edge stay
            // inside the view: width 2.5 truncates to 2, which moves bounds 0..50 to 5..45.
            borderRect.Top += (int)backgroundPaint.StrokeWidth + 3;
            borderRect.Bottom -= (int)backgroundPaint.StrokeWidth + 3;
            borderRect.Left += (int)backgroundPaint.StrokeWidth + 3;
            borderRect.Right -= (int)backgroundPaint.StrokeWidth + 3;

            canvas.DrawRoundRect(outlineRect, 10, 10, outlinePaint);
            // Draw order matters: the background stroke must cover the middle of the wider border
            // stroke.
            canvas.DrawRoundRect(borderRect, MyFrame.myCornerRadius, MyFrame.myCornerRadius, borderPaint);
            canvas.DrawRoundRect(borderRect, MyFrame.myCornerRadius, MyFrame.myCornerRadius, backgroundPaint);

            base.OnDraw(canvas);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);
        }
    }
}
