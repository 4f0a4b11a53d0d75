/*
 * Drives the app with Phone.Start and Phone.Run text commands and checks the screen text they
 * return. The tests cover the default profile on first start, a name saved through the dialog, a
 * load that fails when the site address points nowhere, and the follower-gain button's need for a
 * saved name.
 */
using Stubs;
using Xunit;

namespace TiktokTakipci.Tests
{
    // Goes through the host as a user does; one class, so never two at once.
    public class AnaMainTests
    {
        /// <summary>
        /// Opens the dialog, types the name and saves it. Only the screen after the last click is
        /// returned, once loading has finished.
        /// </summary>
        static string SetUserName(string name)
        {
            Phone.Run("click SetUserNameButton");
            Phone.Run("type UserNameEditText " + name);
            return Phone.Run("click SaveUserNameButton");
        }

        [Fact]
        public void FirstStartLoadsTheDefaultProfile()
        {
            Assert.StartsWith("loading: Bekleyiniz...\n[AnaMain]\n  ProfilImageView: https://p16.tiktokcdn.com/tiktok.jpeg (circle-cropped)\n" +
                "  KullaniciName: tiktok\n  TakipText: 3\n  TakipciText: 90.1M\n  BegeniText: 412.7M\n  InformationText: Make Your Day\n", Phone.Start());
            Assert.Contains("TakipText: 0\n  TakipciText: 0\n  BegeniText: 0\n  InformationText: \n", SetUserName("nobody"));
        }

        [Fact]
        public void DialogSavesNameAndLoadsItsLowerCasePage()
        {
            Phone.Start();
            Assert.EndsWith("another.jpeg (circle-cropped)\n  KullaniciName: @Another\n  TakipText: 12\n  TakipciText: 345\n  BegeniText: 6789\n" +
                "  InformationText: Just another profile\n  SetUserNameButton: Kullanıcı Adı Belirle\n  TakipciEklePageButton: Takipçi Kazan\n", SetUserName("@Another"));
            // Port 1 on loopback normally refuses connections, so the load fails and a toast
            // appears. Clearing the variable afterwards makes the next Start serve the local site
            // again.
            System.Environment.SetEnvironmentVariable("TIKTOK_URL", "http://127.0.0.1:1/");
            var offline = SetUserName("offline");
            System.Environment.SetEnvironmentVariable("TIKTOK_URL", null);
            Assert.StartsWith("loading: Bekleyiniz...\ntoast: ", offline);
        }

        [Fact]
        public void FollowerGainNeedsASetNameAndBackReloadsIt()
        {
            Phone.Start();
            Assert.Matches("^toast: Lütfen önce TikTok kullanıcı adınızı girin\n\\[AnaMain][\\s\\S]*\\[SerUserNameDialogFragment]", Phone.Run("click TakipciEklePageButton"));
            // The toast that follows shows that an empty saved name still counts as unset.
            SetUserName("");
            Assert.StartsWith("toast: ", Phone.Run("click TakipciEklePageButton"));

            SetUserName("another");
            Assert.Equal("[TakipciAlStepBaseActivity]\n", Phone.Run("click TakipciEklePageButton"));
            Assert.Matches("^loading: Bekleyiniz...\n\\[AnaMain]\n.*\n  KullaniciName: another\n", Phone.Run("back"));
        }
    }
}
