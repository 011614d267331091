namespace PublicHousingApp.Controls
{
	/// <summary>
	/// A button drawn without its border by the Android renderer.
	/// </summary>
	public class BorderlessButton : Button
	{
	}
}
