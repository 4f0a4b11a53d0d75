/*
 * A dialog whose save button passes the text in its edit field to AnaMain.GetHtmlFromURL and then
 * closes the dialog.
 */
using Android.OS;
using Android.Views;
using Android.Widget;

namespace TiktokTakipci
{
    /// <summary>
    /// Asks for the username and hands it to AnaMain, which saves it and loads its profile.
    /// </summary>
    public class SerUserNameDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        AnaMain anaMain;

        public SerUserNameDialogFragment(AnaMain anaMain)
        {
            this.anaMain = anaMain;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.SetUserNameDialog, container, false);
            EditText UserNameEditText = view.FindViewById<EditText>(Resource.Id.UserNameEditText);

            view.FindViewById<Button>(Resource.Id.SaveUserNameButton).Click += delegate
            {
                // The text goes over unchanged, even when empty, so any check or case change is
                // left to GetHtmlFromURL.
                anaMain.GetHtmlFromURL(UserNameEditText.Text);
                Dismiss();
            };
            return view;
        }
    }
}
