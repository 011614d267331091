/*
 * One-way converter that yields true only for a string with at least one non-whitespace character;
 * null, non-string and blank values give false, and ConvertBack throws.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace PublicHousingApp.Controls.Converters
{
	public class StringIsNotEmptyConverter : IValueConverter
	{
		public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			return (value as string) is { } s
				? !string.IsNullOrWhiteSpace(s)
				: false;
		}

		public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
