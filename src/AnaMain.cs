/*
 * Shows a saved profile. On every start the activity reads the username from the "UserInfo"
 * preferences, and stores a default first if none is saved. It then loads the profile page on a
 * worker thread and fills in the name, counts, bio and round picture on the UI thread. The stored
 * username is state shared by OnStart, GetHtmlFromURL and the follower-gain button, which uses it
 * to choose between opening the username dialog and starting TakipciAlStepBaseActivity. Page
 * values are picked by element position, so any element that is missing leaves its view at zero or
 * empty.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using TiktokTakipci;
using HtmlAgilityPack;
using Plugin.InAppBilling;
using System.Threading;
using System.Linq;
using System.Collections.Generic;
using Bumptech.Glide;
using Bumptech.Glide.Request;
using static Android.App.ActionBar;

namespace TiktokTakipci
{
    /// <summary>
    /// Views are bound once in OnCreate, and their contents are reloaded from the network each time
    /// OnStart runs.
    /// </summary>
    [Activity(Label = "AnaMain", MainLauncher = true)]
    public class AnaMain : AndroidX.AppCompat.App.AppCompatActivity
    {
        TextView KullaniciName;
        ImageView ProfilImageView;

        TextView TakipText;
        TextView TakipciText;
        TextView BegeniText;
        TextView InformationText;

        /// <summary>
        /// Declared as a TextView but used as a button: its click opens the username dialog.
        /// </summary>
        TextView SetUserNameButton;

        TextView TakipciEklePageButton;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.AnaMainPage);


            KullaniciName = FindViewById<TextView>(Resource.Id.KullaniciName);
            ProfilImageView = FindViewById<ImageView>(Resource.Id.ProfilImageView);
            TakipText = FindViewById<TextView>(Resource.Id.TakipText);
            TakipciText = FindViewById<TextView>(Resource.Id.TakipciText);
            BegeniText = FindViewById<TextView>(Resource.Id.BegeniText);
            InformationText = FindViewById<TextView>(Resource.Id.InformationText);
            SetUserNameButton = FindViewById<TextView>(Resource.Id.SetUserNameButton);
            TakipciEklePageButton = FindViewById<TextView>(Resource.Id.TakipciEklePageButton);

            TakipciEklePageButton.Click += TakipciEklePageButton_Click;
            SetUserNameButton.Click += SetUserNameButton_Click;

            // Stays on screen until the load started in OnStart replaces it with the stored
            // username.
            KullaniciName.Text = "@tiktok";
        }
        
        private void TakipciEklePageButton_Click(object sender, System.EventArgs e)
        {
            var Pref = Android.App.Application.Context.GetSharedPreferences("UserInfo", Android.Content.FileCreationMode.Private);
            string userName = Pref.GetString("TiktokUserName", string.Empty);

            // An empty username and the default one both lead to the dialog, so the step screens
            // are only reached with a name the user has set.
            if (string.IsNullOrEmpty(userName))
            {
                Toast.MakeText(this, Resources.GetText(Resource.String.UserNameHint), ToastLength.Long).Show();
                var Bildrim = new SerUserNameDialogFragment(this);
                Bildrim.Show(SupportFragmentManager, "SerUserNameDialogFragment");
            }
            else
            {
                // Matches the default that OnStart stores when nothing is saved; return keeps
                // StartActivity from running.
                if (userName == "tiktok")
                {
                    Toast.MakeText(this, Resources.GetText(Resource.String.UserNameHint), ToastLength.Long).Show();
                    var Bildrim = new SerUserNameDialogFragment(this);
                    Bildrim.Show(SupportFragmentManager, "SerUserNameDialogFragment");
                    return;
                }
                StartActivity(typeof(TakipciAlStepBaseActivity));
            }
        }

        private void SetUserNameButton_Click(object sender, System.EventArgs e)
        {
            var Bildrim = new SerUserNameDialogFragment(this);
            Bildrim.Show(SupportFragmentManager, "SerUserNameDialogFragment");
        }

        protected override void OnStart()
        {
            base.OnStart();
            var Pref = Android.App.Application.Context.GetSharedPreferences("UserInfo", Android.Content.FileCreationMode.Private);
            string userName = Pref.GetString("TiktokUserName", string.Empty);

            // On first launch the default is saved, so later clicks and starts find a value, and
            // then its page is loaded.
            if (string.IsNullOrEmpty(userName))
            {
                var setPreferances = Pref.Edit();
                setPreferances.PutString("TiktokUserName", "tiktok");
                setPreferances.Apply();

                GetHtmlFromURL("tiktok");
            }
            else
            {
                GetHtmlFromURL(userName);
            }  
        }

        /// <summary>
        /// Stores userName, then fetches its page and shows the profile.
        /// </summary>
        public void GetHtmlFromURL(string userName)
        {
            ShowLoading.Show(this, Resources.GetText(Resource.String.Bekleyiniz), false);
            new Thread(new ThreadStart(delegate
             {
                var Pref = Android.App.Application.Context.GetSharedPreferences("UserInfo", Android.Content.FileCreationMode.Private);
                var setPreferances = Pref.Edit();
                setPreferances.PutString("TiktokUserName", userName);
                setPreferances.Apply();

                // Splitting on '@' only tests whether the name already has one: "@abc" gives two
                // parts and is added as it is, while "abc" gives one and gets "@" in front, so
                // both load the ".../@abc" address.
                string[] userNameParts = userName.Split('@');
                string URL = System.Environment.GetEnvironmentVariable("TIKTOK_URL") ?? "https://www.tiktok.com/";

                if (userNameParts.Length>1)
                {
                    URL +=userName.ToLower();
                }
                else
                {
                    URL = URL + "@" + userName.ToLower();
                }

                 HtmlWeb web = new HtmlWeb();
                 // A blocking network load, kept off the UI thread by the worker thread.
                 HtmlAgilityPack.HtmlDocument document;
                 try { document = web.Load(URL); }
                 catch (System.Exception ex) { RunOnUiThread(() => Toast.MakeText(this, ex.Message, ToastLength.Long).Show()); ShowLoading.Hide(); return; }
                
                // Views may only be changed on the UI thread, so parsing and assignment are posted
                // there.
                RunOnUiThread(delegate
                {
                    KullaniciName.Text = userName;

                    // SelectNodes returns null when nothing matches; the empty fallback means a
                    // bad index throws inside the try blocks below instead.
                    List<HtmlNode> img = (document.DocumentNode.SelectNodes("//img") ?? Enumerable.Empty<HtmlNode>()).ToList();
                    string profilImageUrl    =   "";
                    string takipCount    =   "";
                    string begeniCount   =   "";
                    string takipciCount     =   "";

                    // Takes the third img element. An index past the end throws, and the empty
                    // catch leaves the URL empty.
                    try {   profilImageUrl      =      img[2].Attributes["src"].Value; }catch{}

                    List<HtmlNode> GetTextLine = (document.DocumentNode.SelectNodes("//strong") ?? Enumerable.Empty<HtmlNode>()).ToList();
                    // strong elements are read by position: index 1 is following, 2 is followers
                    // and 3 is likes; index 0 is unused.
                    try { takipCount =   GetTextLine[1].InnerText; } catch{}
                    try { takipciCount   =   GetTextLine[2].InnerText; } catch { }
                    try { begeniCount =   GetTextLine[3].InnerText; } catch{}

                    List<HtmlNode> GetInformation = (document.DocumentNode.SelectNodes("//h2") ?? Enumerable.Empty<HtmlNode>()).ToList();
                    // The last h2 on the page is taken as the bio; with no h2 the bio is an empty
                    // string.
                    string information     =       GetInformation.Count > 0 ? GetInformation[GetInformation.Count-1].InnerText : "";
                  
                    if (!string.IsNullOrEmpty(profilImageUrl))
                    {
                        GetUserImage(profilImageUrl);
                    }

                    // A missing count shows "0". Counts are shown as the page text, without
                    // parsing.
                    TakipText.Text      =         !string.IsNullOrEmpty(takipCount)?takipCount:"0";
                    TakipciText.Text    =         !string.IsNullOrEmpty(takipciCount)?takipciCount:"0";
                    BegeniText.Text     =         !string.IsNullOrEmpty(begeniCount)?begeniCount:"0";
                    InformationText.Text =        !string.IsNullOrEmpty(information)?information:"";
                 });
                 // Runs as soon as the UI work is queued, not after it has finished.
                 ShowLoading.Hide();
             })).Start();
        }

        /// <summary>
        /// Glide loads the image asynchronously, crops it to a circle and puts it into the profile
        /// view.
        /// </summary>
        private void GetUserImage(string URL)
        {
            Glide.With(this)
                 .Load(URL)
                .Apply(RequestOptions.CircleCropTransform())
                 .Into(ProfilImageView);
        }
    }

    /// <summary>
    /// Pairs a button label with an image value held as an int.
    /// </summary>
    public class Buttons_Image_DataModels
    {
        public string Button_Text { get; set; }
        public int Button_Image { get; set; }
    }
}
