/*
 * An image view that takes the full width offered by its parent and sets its height to keep the
 * drawable's aspect ratio; without a drawable it measures like a plain image view.
 */
using System;

using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;


namespace Flamingo.Droid
{
	public class ProportionalImageView : ImageView
	{
		public ProportionalImageView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			Drawable d = Drawable;

			if (d != null)
			{
				int width = MeasureSpec.GetSize(widthMeasureSpec);
				// The spec's mode is ignored. For example, width 1080 with a 400×300 drawable
				// gives 1080·300/400 = 810, and Ceiling rounds any fraction up.
				int height = (int)Math.Ceiling((float)width * d.IntrinsicHeight / d.IntrinsicWidth);
				SetMeasuredDimension(width, height);
			}
			else
				base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
		}
	}
}
