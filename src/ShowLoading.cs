using Android.App;
using Android.Content;

namespace TiktokTakipci
{
    /// <summary>
    /// One progress dialog while a page loads; Hide is called from the worker thread.
    /// </summary>
    public static class ShowLoading
    {
        static ProgressDialog Dialog;

        public static void Show(Context context, string message, bool cancelable)
        {
            Hide();
            Dialog = ProgressDialog.Show(context, "", message, true, cancelable);
        }

        public static void Hide()
        {
            Dialog?.Dismiss();
            Dialog = null;
        }
    }
}
