using Android.Content;
using Android.Views;
using Android.Views.InputMethods;

namespace Seldenor.FormsKit.Android
{
    public static class AndroidExtensions
    {
        /// <summary>
        /// Density-independent pixels to device pixels, rounded.
        /// </summary>
        public static int DpToPx(int dp, Context context)
        {
            return (int)System.Math.Round(dp * context.Resources!.DisplayMetrics!.Density);
        }

        /// <summary>
        /// Hides the soft keyboard of the view's window.
        /// </summary>
        public static void HideKeyboard(this View view)
        {
            var inputMethodManager = (InputMethodManager)view.Context!.GetSystemService(Context.InputMethodService)!;
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
        }
    }
}
