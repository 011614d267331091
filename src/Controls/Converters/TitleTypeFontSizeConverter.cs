/*
 * Picks a font size for a bound TitleType, with a smaller scale on Windows than elsewhere: Title
 * 15 against 17, Subtitle 13 against 15, Note 11 against 13.
 */
using Microsoft.Maui.Devices;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using System.Globalization;

namespace PublicHousingApp.Controls.Converters
{
	public class TitleTypeFontSizeConverter : IValueConverter
	{
		public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			if (value is TitleType titleType)
			{
				// The platform is read on every conversion, so one converter instance serves any
				// device.
				if (DeviceInfo.Current.Platform == DevicePlatform.WinUI)
				{
					return titleType switch
					{
						TitleType.Title => 15,
						TitleType.Subtitle => 13,
						TitleType.Note => 11,
						_ => 12
					};
				}
				return titleType switch
				{
					TitleType.Title => 17,
					TitleType.Subtitle => 15,
					TitleType.Note => 13,
					_ => 12
				};

			}

			// Null or non-TitleType input gets 12 on every platform, matching the default for any
			// other TitleType.
			return 12;
		}

		public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
