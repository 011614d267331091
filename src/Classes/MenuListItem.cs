/*
 * An immutable menu row made of icon text, a label and a command; only the second constructor sets
 * Color, which otherwise stays null.
 */
namespace PublicHousingApp.Classes
{
	public class MenuListItem
	{
		public MenuListItem(string iconText, string text, Command command)
		{
			IconText = iconText;
			Text = text;
			Command = command;
		}

		public MenuListItem(string iconText, Color color, string text, Command command) : this(iconText, text, command)
		{
			Color = color;
		}

		public string IconText { get; }
		public Color Color { get; }
		public string Text { get; }
		public Command Command { get; }
	}
}
