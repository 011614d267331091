using System.Windows.Input;

namespace PublicHousingApp.Controls
{
	/// <summary>
	/// An entry drawn without its underline by the Android renderer; CompletedCommand runs when the
	/// return key is pressed.
	/// </summary>
	public class BorderlessEntry : Entry
	{
		public static readonly BindableProperty CompletedCommandProperty = BindableProperty.Create(nameof(CompletedCommand), typeof(ICommand), typeof(BorderlessEntry));

		public BorderlessEntry()
		{
			Completed += (sender, args) =>
			{
				if (CompletedCommand?.CanExecute(null) == true)
					CompletedCommand.Execute(null);
			};
		}

		public ICommand CompletedCommand
		{
			get => (ICommand)GetValue(CompletedCommandProperty);
			set => SetValue(CompletedCommandProperty, value);
		}
	}
}
