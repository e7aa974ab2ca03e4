/*
 * Paints a two-tone rounded border for Frame_AvvertenzaGiallo before its normal Android drawing,
 * taking colours, widths and corner radius from type-level members, so every such frame looks
 * alike.
 */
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

        protected override void OnDraw(Canvas canvas)
		{
			Paint borderPaint = new Paint();
			Paint backgroundPaint = new Paint();
			Paint outlinePaint = new Paint();
			borderPaint.AntiAlias = true;
			borderPaint.SetStyle(Paint.Style.Stroke);
			// This stroke is two units wider than the background stroke drawn later on the same
			// path, which leaves a one-unit frame-colour rim on each side.
			borderPaint.StrokeWidth = Frame_AvvertenzaGiallo.myFrameWidth + 2f;
			borderPaint.Color = Frame_AvvertenzaGiallo.myFrameColor.ToAndroid();
			backgroundPaint.AntiAlias = true;
			backgroundPaint.SetStyle(Paint.Style.Stroke);
			backgroundPaint.StrokeWidth = Frame_AvvertenzaGiallo.myFrameWidth;
			backgroundPaint.Color = Frame_AvvertenzaGiallo.myBackgroundColor.ToAndroid();
			outlinePaint.SetStyle(Paint.Style.Stroke);
			outlinePaint.StrokeWidth = 4;
			outlinePaint.Color = Frame_AvvertenzaGiallo.myBackgroundColor.ToAndroid();
			Rect bounds = new Rect();
			canvas.GetClipBounds(bounds);
			RectF outlineRect = new RectF();
			outlineRect.Set(bounds);
			RectF borderRect = new RectF();
			borderRect.Set(bounds);

			// Insetting by the truncated frame width plus 3 keeps the thick strokes inside the
			// view: width 5 on bounds 0..100 gives 8..92.
			borderRect.Top += (int)backgroundPaint.StrokeWidth + 3;
			borderRect.Bottom -= (int)backgroundPaint.StrokeWidth + 3;
			borderRect.Left += (int)backgroundPaint.StrokeWidth + 3;
			borderRect.Right -= (int)backgroundPaint.StrokeWidth + 3;

			canvas.DrawRoundRect(outlineRect, 10, 10, outlinePaint);
			// The wider frame-colour stroke must come first so that the background stroke covers
			// only its middle.
			canvas.DrawRoundRect(borderRect, Frame_AvvertenzaGiallo.myCornerRadius, Frame_AvvertenzaGiallo.myCornerRadius, borderPaint);
			canvas.DrawRoundRect(borderRect, Frame_AvvertenzaGiallo.myCornerRadius, Frame_AvvertenzaGiallo.myCornerRadius, backgroundPaint);
			// The base frame drawing goes last, over these strokes.
			base.OnDraw(canvas);
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
		{
			base.OnElementChanged(e);
		}
	}
}
