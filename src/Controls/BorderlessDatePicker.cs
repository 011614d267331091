namespace PublicHousingApp.Controls
{
	/// <summary>
	/// A date picker that can hold no date: NullableDate is null until a date is picked, and the
	/// picker opens on DefaultDate meanwhile.
	/// </summary>
	public class BorderlessDatePicker : DatePicker
	{
		public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(BorderlessDatePicker), null,
			propertyChanged: (bindable, oldValue, newValue) =>
			{
				var picker = (BorderlessDatePicker)bindable;
				picker.Date = (DateTime?)newValue ?? picker.DefaultDate;
			});

		public BorderlessDatePicker()
		{
			DateSelected += (sender, args) => NullableDate = args.NewDate;
		}

		public DateTime? NullableDate
		{
			get => (DateTime?)GetValue(NullableDateProperty);
			set => SetValue(NullableDateProperty, value);
		}

		public DateTime DefaultDate { get; set; } = DateTime.Today;
	}
}
