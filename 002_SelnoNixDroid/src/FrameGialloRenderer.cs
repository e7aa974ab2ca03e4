using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Content;
using Android.Graphics;
using Rect = Android.Graphics.Rect;
using SelnoNix.Droid;
using SelnoNix.Utility;
using Xamarin.Forms.PlatformConfiguration;

[assembly: ExportRenderer(typeof(Frame_AvvertenzaGiallo), typeof(FrameGialloRenderer))]

namespace SelnoNix.Droid
{
	public class FrameGialloRenderer : FrameRenderer
    {
		public FrameGialloRenderer(Context context) : base(context)
		{
		}

        /// <summary>
        /// Draws three strokes from the static Frame_AvvertenzaGiallo values, so every instance of
        /// this renderer shares one look.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
		{
			Paint paint = new Paint();
			Paint paint2 = new Paint();
			Paint paint3 = new Paint();
			paint.AntiAlias = true;
			paint.SetStyle(Paint.Style.Stroke);
			paint.StrokeWidth = (float)(Frame_AvvertenzaGiallo.myFrameWidth + 2f);
			paint.Color = Frame_AvvertenzaGiallo.myFrameColor.ToAndroid();
			paint2.AntiAlias = true;
			paint2.SetStyle(Paint.Style.Stroke);
			paint2.StrokeWidth = (float)Frame_AvvertenzaGiallo.myFrameWidth;
			paint2.Color = Frame_AvvertenzaGiallo.myBackgroundColor.ToAndroid();
			paint3.SetStyle(Paint.Style.Stroke);
			paint3.StrokeWidth = (float)4;
			paint3.Color = Frame_AvvertenzaGiallo.myBackgroundColor.ToAndroid();
			Rect bounds = new Rect();
			canvas.GetClipBounds(bounds);
			RectF rectF = new RectF();
			rectF.Set(bounds);
			RectF rectF2 = new RectF();
			rectF2.Set(bounds);

			// Insets the inner rectangle by the stroke width plus 3 on each side, so the centred
			// stroke stays inside the clip; with width 2 the inset is 5, and on a view narrower
			// than twice that, Left passes Right.
			rectF2.Top += (int)paint2.StrokeWidth + 3;
			rectF2.Bottom -= (int)paint2.StrokeWidth + 3;
			rectF2.Left += (int)paint2.StrokeWidth + 3;
			rectF2.Right -= (int)paint2.StrokeWidth + 3;

			// Outer 4-pixel outline in the background colour with a fixed 10-pixel corner radius.
			canvas.DrawRoundRect(rectF, (float)10, (float)10, paint3);
			canvas.DrawRoundRect(rectF2, (float)Frame_AvvertenzaGiallo.myCornerRadius, (float)Frame_AvvertenzaGiallo.myCornerRadius, paint);
			// Drawn over the wider border stroke in the background colour, leaving one pixel of
			// border colour visible on each edge of the line.
			canvas.DrawRoundRect(rectF2, (float)Frame_AvvertenzaGiallo.myCornerRadius, (float)Frame_AvvertenzaGiallo.myCornerRadius, paint2);
			base.OnDraw(canvas);
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
		{
			base.OnElementChanged(e);
		}
	}
}
