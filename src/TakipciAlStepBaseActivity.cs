using Android.App;

namespace TiktokTakipci
{
    /// <summary>
    /// The follower-gain screen, started from AnaMain once a username is set.
    /// </summary>
    [Activity(Label = "TakipciAlStepBaseActivity")]
    public class TakipciAlStepBaseActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
    }
}
