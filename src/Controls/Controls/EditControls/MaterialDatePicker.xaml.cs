/*
 * A date-entry control with a floating placeholder label that keeps one nullable date in step
 * across an inner picker field, its own Date property and an optional ValidatableObject. A date
 * picked in the field sets Date. Date's change callback pushes the value back into the field and
 * into the validatable's Value. The validatable's change handler pushes Value, FirstError and
 * IsValid back onto the control. Each of these paths ends in CalculateLayout, which colours the
 * label and border by validity and floats or rests the label by focus and date. The Date setter's
 * equality check ends the round trip once the values agree.
 */
using PublicHousingApp.Validation;
using System.ComponentModel;

namespace PublicHousingApp.Controls.Controls.EditControls;

public partial class MaterialDatePicker : EditControlBase
{
    /// <summary>
    /// The placeholder's resting position, read once in the constructor; both the resting and the
    /// floated positions in CalculateLayout are computed from it.
    /// </summary>
    Point _labelLocation;

    public event EventHandler<DateChangedEventArgs> DateChanged;

    /// <summary>
    /// Changing the bound object clears any bindings on Error and IsValid, then copies Value,
    /// FirstError and IsValid once and follows later changes. A null object leaves the control's
    /// current Date, Error and IsValid untouched. The handler is taken off an object once it is
    /// replaced.
    /// </summary>
    public static BindableProperty ValidatableObjectProperty =
        BindableProperty.Create(nameof(ValidatableObject), typeof(ValidatableObject<DateTime?>), typeof(MaterialDatePicker), default(ValidatableObject<DateTime?>), BindingMode.OneWay, null,
        (bindable, value, newValue) =>
        {
            var picker = bindable as MaterialDatePicker;
            picker?.StopFollowing(value);
            picker?.RemoveBinding(ErrorProperty);
            picker?.RemoveBinding(IsValidProperty);
            var validatable = newValue as ValidatableObject<DateTime?>;
            if (picker == null || validatable == null) return;
            // Setting Date below runs DateProperty's callback, which writes the value back into
            // validatable.Value. IsValid is read before that write so it can be put back
            // afterwards.
            var wasValid = validatable.IsValid;
            picker.Date = validatable.Value;
            picker.Error = validatable.FirstError;
            picker.IsValid = validatable.IsValid;
            // The handler is kept in ValidatableChanged as well as subscribed, so the same
            // delegate instance can be unsubscribed later.
            validatable.PropertyChanged += picker.ValidatableChanged = (sender, args) =>
            {
                if (args.PropertyName == nameof(validatable.Value))
                {
                    picker.Date = validatable.Value;
                }

                if (args.PropertyName == nameof(validatable.FirstError))
                {
                    picker.Error = validatable.FirstError;
                }

                if (args.PropertyName == nameof(validatable.IsValid))
                {
                    picker.IsValid = validatable.IsValid;
                }
            };
            // Puts back the IsValid value read before the Date assignment, in case writing Value
            // back changed it; the handler is attached by now, so it sees this write.
            validatable.IsValid = wasValid;
            picker.CalculateLayout();
        });

    public static BindableProperty DateProperty =
        BindableProperty.Create(nameof(Date), typeof(DateTime?), typeof(MaterialDatePicker), null, BindingMode.OneWay, null,
        (bindable, oldVal, newval) =>
        {
            var entry = ((MaterialDatePicker)bindable);
            // The field gets the new value first, and the validatable is then given the field's
            // NullableDate rather than newval, so both hold what the field actually stores.
            entry.EntryField.NullableDate = (DateTime?)newval;
            if (entry?.ValidatableObject != null)
                entry.ValidatableObject.Value = entry.EntryField.NullableDate;
            entry.CalculateLayout();
        });

    public static BindableProperty DefaultDateProperty = BindableProperty.Create(nameof(DefaultDate), typeof(DateTime), typeof(MaterialDatePicker), DateTime.Today, BindingMode.TwoWay, null, (bindable, oldVal, newval) =>
    {
        var entry = ((MaterialDatePicker)bindable);
        // Assigning the same value from inside its own callback does nothing, because the
        // DefaultDate setter returns on equal values.
        entry.DefaultDate = (DateTime)newval;
        if (entry.EntryField != null)
        {
            entry.EntryField.DefaultDate = entry.DefaultDate;
        }
    });

    /// <summary>
    /// Property name: TextBackgroundColor
    /// Property type: <see cref="Color"/>
    /// </summary>
    public static BindableProperty TextBackgroundColorProperty =
        BindableProperty.Create("TextBackgroundColor", typeof(Color), typeof(MaterialDatePicker), Colors.Transparent, BindingMode.TwoWay, null,
        (bindable, oldVal, newVal) =>
        {
            ((MaterialDatePicker)bindable).EntryField.BackgroundColor = (Color)newVal;
        });

    public Color TextBackgroundColor
    {
        get => (Color)GetValue(TextBackgroundColorProperty);
        set
        {
            // Returning on an equal value skips both SetValue and the extra change notification.
            if (Equals(TextBackgroundColor, value))
                return;

            SetValue(TextBackgroundColorProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Property name: TextColor
    /// Property type: <see cref="Color"/>
    /// </summary>
    public static BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(MaterialDatePicker), Colors.Black, BindingMode.TwoWay, null,
        (bindable, oldVal, newVal) => {
            ((MaterialDatePicker)bindable).EntryField.TextColor = (Color)newVal;
        });

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set
        {
            if (Equals(TextColor, value))
                return;

            SetValue(TextColorProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// The default is 10; the change callback writes straight to the label's FontSize.
    /// </summary>
    public static BindableProperty PlaceholderLabelTextSizeProperty = BindableProperty.Create(nameof(PlaceholderLabelTextSize), typeof(double), typeof(MaterialDatePicker), 10d, BindingMode.TwoWay, null,
        (bindable, oldVal, newVal) => {
            ((MaterialDatePicker)bindable).PlaceholderLabel.FontSize = (double)newVal;
        });

    public double PlaceholderLabelTextSize
    {
        get => (double)GetValue(PlaceholderLabelTextSizeProperty);
        set
        {
            if (PlaceholderLabelTextSize == value)
                return;

            SetValue(PlaceholderLabelTextSizeProperty, value);
            OnPropertyChanged();
        }
    }

    public DateTime? Date
    {
        get => (DateTime?)GetValue(DateProperty);
        set
        {
            // Equals works on nullable dates, so two nulls count as equal, and clearing a date
            // that is already empty does nothing.
            if (Equals(Date, value))
            {
                return;
            }
            SetValue(DateProperty, value);
            OnPropertyChanged();
        }
    }

    public DateTime DefaultDate
    {
        get => (DateTime)GetValue(DefaultDateProperty);
        set
        {
            if (Equals(DefaultDate, value))
            {
                return;
            }

            SetValue(DefaultDateProperty, value);
            OnPropertyChanged();
        }
    }

    public ValidatableObject<DateTime?> ValidatableObject
    {
        get => (ValidatableObject<DateTime?>)GetValue(ValidatableObjectProperty);
        set
        {
            if (Equals(ValidatableObject, value))
                return;

            SetValue(ValidatableObjectProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Each read builds a new Command, so callers should not compare instances.
    /// </summary>
    public override Command SetFocusCommand => new(() => EntryField.Focus());

    public MaterialDatePicker()
    {
        InitializeComponent();
        PlaceholderLabelControl = PlaceholderLabel;
        BottomBorderControl = BottomBorder;
        ErrorLabelControl = ErrorLabel;
        // Tapping anywhere on the control, or on the placeholder label below, focuses the inner
        // field.
        GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => EntryField.Focus()) });
        _labelLocation = new Point(PlaceholderLabel.X, PlaceholderLabel.Y);
        // A top-left anchor makes the 0.8 scale in CalculateLayout shrink the label toward its
        // top-left corner instead of its centre.
        PlaceholderLabel.AnchorX = 0;
        PlaceholderLabel.AnchorY = 0;
        // Bindings declared on the field resolve against this control's properties.
        EntryField.BindingContext = this;
        BottomBorder.BackgroundColor = DefaultColor;
        AutomationProperties.SetIsInAccessibleTree(EntryField, true);
        AutomationProperties.SetLabeledBy(EntryField, PlaceholderLabel);
        FocusCommand = new Command(() => EntryField.Focus());
        UnFocusCommand = new Command(() => EntryField.Unfocus());

        PlaceholderLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
        {
        EntryField.Focus();})});

        // A date picked in the field comes back through NullableDate, which sets Date and runs the
        // DateProperty callback. A focus change only moves the label.
        EntryField.PropertyChanged += (object sender, PropertyChangedEventArgs args) =>
        {
            if (args.PropertyName == "NullableDate")
            {
                Date = EntryField.NullableDate;
                CalculateLayout();
            }
            else if (args.PropertyName == "IsFocused")
            {
                CalculateLayout();
            }
        };

        UpdateValidation();
    }

    protected override void CalculateLayout()
    {
        // Colours are updated only while the field is unfocused; while it has focus they are left
        // as they are.
        if (!EntryField.IsFocused)
        {
            if (IsValid)
            {
                PlaceholderLabel.TextColor = Colors.Black;
                BottomBorder.BackgroundColor = DefaultColor;
            }
            else
            {
                PlaceholderLabel.TextColor = InvalidColor;
                BottomBorder.BackgroundColor = InvalidColor;
            }
        }

        Point location;
        double scale;
        bool animate = false;

        // The label floats when the field has focus or holds a date, with or without a
        // ValidatableObject.
        if (EntryField.IsFocused || Date != null)
        {
            EntryField.Opacity = 1.0;
            // With a resting position of (0, 20) the floated target is (-10, -1): 10 left and 21
            // up, drawn at 80% size.
            location = new Point(_labelLocation.X - 10, _labelLocation.Y - 25 + 4);
            scale = 0.8;
            // AnimateLabel is passed true only when the label floats; the move back to rest passes
            // false.
            animate = true;
        }
        else
        {
            // With no date and no focus the field is made fully transparent, so only the
            // placeholder shows.
            EntryField.Opacity = 0.0;
            location = _labelLocation;
            scale = 1.0;
        }

        AnimateLabel(PlaceholderLabel, scale, location, animate);
    }
}
