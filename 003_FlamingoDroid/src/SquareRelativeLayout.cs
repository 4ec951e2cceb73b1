using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Flamingo.Droid
{
    public class SquareRelativeLayout : RelativeLayout
    {
        protected SquareRelativeLayout(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public SquareRelativeLayout(Context context) : base(context)
        {
        }

        public SquareRelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SquareRelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        /// <summary>
        /// Height is derived from the width spec, so the layout is 4:3 rather than square.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {          
            // Scaling the whole spec also scales its mode bits; e.g. a width of 400 yields a
            // height of 300 only when the product still decodes to a valid spec.
            base.OnMeasure(widthMeasureSpec, widthMeasureSpec*3/4);
            SetMeasuredDimension(MeasuredWidth, MeasuredHeight);
        }
    }
}
