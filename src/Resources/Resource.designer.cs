// In the form the Xamarin build generates.
namespace TiktokTakipci
{
	public partial class Resource
	{
		public partial class Id
		{
			public const int BegeniText = 2131230720;
			public const int InformationText = 2131230721;
			public const int KullaniciName = 2131230722;
			public const int ProfilImageView = 2131230723;
			public const int SaveUserNameButton = 2131230724;
			public const int SetUserNameButton = 2131230725;
			public const int TakipText = 2131230726;
			public const int TakipciEklePageButton = 2131230727;
			public const int TakipciText = 2131230728;
			public const int UserNameEditText = 2131230729;
		}

		public partial class Layout
		{
			public const int AnaMainPage = 2131427328;
			public const int SetUserNameDialog = 2131427329;
		}

		public partial class String
		{
			public const int Bekleyiniz = 2131689472;
			public const int UserNameHint = 2131689473;
		}
	}
}
