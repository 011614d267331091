/*
 * Maps a bound TitleType to font styling: Title renders bold, Note italic, and any other
 * TitleType, Subtitle included, gets no attributes; converting back is not supported.
 */
using PublicHousingApp.Shared.Classes.ApplicationForms;
using System.Globalization;

namespace PublicHousingApp.Controls.Converters
{
	public class TitleTypeFontAttributesConverter : IValueConverter
	{
		public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			if (value is TitleType titleType)
			{
				return titleType switch
				{
					TitleType.Title => FontAttributes.Bold,
					TitleType.Note => FontAttributes.Italic,
					_ => FontAttributes.None
				};
			}

			// Null or non-TitleType input falls back to plain text rather than failing.
			return FontAttributes.None;
		}

		public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
