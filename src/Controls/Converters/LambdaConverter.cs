/*
 * Wraps delegates as a MAUI binding converter: Convert casts the bound value to U and runs the
 * forward delegate, while ConvertBack casts to T and runs the optional reverse delegate.
 */
using System;
using Microsoft.Maui.Controls;
using System.Globalization;

namespace PublicHousingApp.Controls.Converters
{
	public class LambdaConverter<T, U> : Microsoft.Maui.Controls.IValueConverter
	{
		readonly Func<U, T> _convert;
		readonly Func<T, U> _convertBack;

		public LambdaConverter(Func<U, T> convert, Func<T, U>? convertBack = null)
		{
			this._convert = convert;
			this._convertBack = convertBack;
		}


		public object? Convert(object? value, Type targetType, object parameter, CultureInfo culture)
		{
			if (this._convert == null) return null;
			return this._convert((U)value);
		}


		public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
		{
			// With no reverse delegate, a two-way binding gets null back instead of an exception.
			if (this._convertBack == null) return null;
			return this._convertBack((T)value);
		}

	}
}
