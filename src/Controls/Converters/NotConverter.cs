/*
 * Turns true into false and anything else, including null or a non-bool, into true, in both
 * directions.
 */
using System.Globalization;

namespace PublicHousingApp.Controls.Converters
{
	public class NotConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
	}
}
