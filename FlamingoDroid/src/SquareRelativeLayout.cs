/*
 * Makes a relative layout whose height is measured under the same constraint as its width, so with
 * an exact width it comes out square.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Flamingo.Droid
{
    public class SquareRelativeLayout : RelativeLayout
    {
        /// <summary>
        /// The handle constructor is used by the Xamarin runtime when it must create a managed peer
        /// for an existing Java instance.
        /// </summary>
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
        /// Height is measured with the width spec, so the layout is square.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {          
            base.OnMeasure(widthMeasureSpec, widthMeasureSpec);
            SetMeasuredDimension(MeasuredWidth, MeasuredHeight);
        }
    }
}
