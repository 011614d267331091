using Controls.UserDialogs.Maui;

namespace PublicHousingApp
{
	/// <summary>
	/// The one dialog service, for code that has none handed to it.
	/// </summary>
	public static class AcrCustom
	{
		public static IUserDialogs GetAcrDialog() => UserDialogs.Instance;
	}
}
