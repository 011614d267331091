using PublicHousingApp.Messages;
using PublicHousingApp.PageModels;
using PublicHousingApp.Services;
using PublicHousingApp.Shared.Pages.Onboarding;
using TinyMessenger;

namespace PublicHousingApp
{
	/// <summary>
	/// The app: its window shows the main tabs, or the onboarding screen put in their place.
	/// </summary>
	public partial class App : Application
	{
		readonly ITinyMessengerHub _messageHub;
		static Page _mainPage;

		/// <summary>
		/// The login selected on Home, which prefills the forms.
		/// </summary>
		public static RentalPayment CurrentDetails { get; set; }

		public static bool IsTestMode { get; set; }

		public static string AppVersion => AppInfo.Current.VersionString;

		public bool IsAnimationDisabled { get; set; }

		public App(IAnalyticsService analytics, ITinyMessengerHub messageHub)
		{
			InitializeComponent();
			_messageHub = messageHub;
			_mainPage = new LandingPage(analytics).MainPage;
		}

		protected override Window CreateWindow(IActivationState activationState) => new Window(_mainPage);

		public static void SetCurrentPage(Page page)
		{
			Current.Windows[0].Page = page;
		}

		public static void SetMainPage()
		{
			SetCurrentPage(_mainPage);
		}

		protected override void OnSleep()
		{
			_messageHub.Publish(new SleepMessage(this));
		}
	}
}
