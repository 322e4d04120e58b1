/*
 * Resizes an activity's root content view to the part of the window still visible, so the layout
 * shrinks when the soft keyboard covers the bottom of the screen. assistActivity hooks the content
 * view's global layout event. On each layout pass the visible frame is measured, and the layout
 * height is rewritten only when that height has changed.
 */
using Android.Widget;
using Android.Graphics;
using Android.OS;
using Android.App;
using Android.Views;

namespace LorreLio.Droid.Helpers
{
    public class AndroidBug5497WorkaroundForXamarinAndroid
    {
        public static void assistActivity(Activity activity)
        {
            // The instance is not stored anywhere; it stays alive through the layout handler that
            // captures it.
            new AndroidBug5497WorkaroundForXamarinAndroid(activity);
        }

        View mChildOfContent;
        int usableHeightPrevious;
        FrameLayout.LayoutParams frameLayoutParams;


        private AndroidBug5497WorkaroundForXamarinAndroid(Activity activity)
        {
            FrameLayout content = (FrameLayout)activity.FindViewById(Android.Resource.Id.Content);
            // The content frame must already hold a child here, so this has to run after the
            // activity's content is set.
            mChildOfContent = content.GetChildAt(0);

            mChildOfContent.ViewTreeObserver.GlobalLayout += (sender, e) =>{
                    possiblyResizeChildOfContent();
                };

            frameLayoutParams = (FrameLayout.LayoutParams)mChildOfContent.LayoutParameters;
        }

        void possiblyResizeChildOfContent()
        {
            int usableHeightNow = computeUsableHeight();

            // Skipping unchanged heights stops each requested layout from triggering another
            // resize. The field starts at 0, so the first pass always applies.
            if (usableHeightNow != usableHeightPrevious)
            {
                int usableHeightSansKeyboard = mChildOfContent.RootView.Height;
                int heightDifference = usableHeightSansKeyboard - usableHeightNow;

                // This works out to usableHeightNow: a root of 1920 and a visible height of 1200
                // give a difference of 720, and a height of 1920 - 720 = 1200.
                frameLayoutParams.Height = usableHeightSansKeyboard - heightDifference;
                mChildOfContent.RequestLayout();

                usableHeightPrevious = usableHeightNow;
            }
        }

        int computeUsableHeight()
        {
            Rect r = new Rect();
            mChildOfContent.GetWindowVisibleDisplayFrame(r);

            // Before Lollipop the visible frame's height is used; from Lollipop on, its bottom
            // edge is used, which also counts any space above its top.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Lollipop)
            {
                return (r.Bottom - r.Top);
            }
            else
            {
                return r.Bottom; 
            }                       
        }
    }
}
