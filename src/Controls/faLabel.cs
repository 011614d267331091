namespace PublicHousingApp.Controls
{
	/// <summary>
	/// A label in the icon font; its text is icon code points such as "\uF02A".
	/// </summary>
	public class faLabel : Label
	{
		public faLabel()
		{
			FontFamily = "fa-solid-900";
		}
	}
}
