/*
 * Implements a text entry with a floating placeholder label, kept in step with a
 * ValidatableObject<string>. Setting ValidatableObject copies its Value, FirstError and IsValid
 * into the control and subscribes to its later changes, while edits to Text are written back to
 * its Value. Typed properties such as IsPassword, Keyboard and the colours pass each new value on
 * to the inner EntryField. The constructor wires taps, focus and text events so that text, focus
 * and label height changes call CalculateLayout, which moves and scales the placeholder between
 * its resting spot and the spacer label's spot.
 */
using PublicHousingApp.Validation;
using System;
using System.Windows.Input;

namespace PublicHousingApp.Controls.Controls.EditControls;

public partial class MaterialEntry : EditControlBase
{
    /// <summary>
    /// Resting position of the placeholder, captured on the first layout pass with usable bounds;
    /// every float offset is measured from it, so it is never recaptured once set.
    /// </summary>
    private Point? _labelLocation;
    public Grid GridControl => GridContainer;
    protected BorderlessEntry TextEntryField => EntryField;
    public static BindableProperty ValidatableObjectProperty = BindableProperty.Create
    (
        propertyName: nameof(ValidatableObject),
        returnType: typeof(ValidatableObject<string>),
        declaringType: typeof(MaterialEntry),
        defaultValue: default(ValidatableObject<string>),
        defaultBindingMode: BindingMode.TwoWay,
        validateValue: null,
        propertyChanged: (bindable, oldVal, newVal) =>
        {
            var matEntry = (MaterialEntry)bindable;
            var validatable = (ValidatableObject<string>)newVal;
            matEntry?.StopFollowing(oldVal);
            // A null new value leaves Text, Error and IsValid at their last values; nothing is
            // cleared.
            if (matEntry == null || validatable == null)
            {
                return;
            }

            // Copies the current state first, because the handler below only reacts to later
            // changes.
            matEntry.Text = validatable.Value;
            matEntry.Error = validatable.FirstError;
            matEntry.IsValid = validatable.IsValid;
            // The handler is taken off an object once it is replaced, so only the bound object
            // updates this control. The Text setter returns early when the text already matches,
            // which stops the Value-to-Text-to-Value round trip once both agree.
            validatable.PropertyChanged += matEntry.ValidatableChanged = (sender, args) =>
            {
                // Property names are matched as literal strings, so any other property change on
                // the object is ignored.
                if (args.PropertyName == "Value")
                {
                    matEntry.Text = validatable.Value;
                }
                else if (args.PropertyName == "FirstError")
                {
                    matEntry.Error = validatable.FirstError;
                }
                else if (args.PropertyName == "IsValid")
                {
                    matEntry.IsValid = validatable.IsValid;
                }
            };
        }
    );
    public static BindableProperty TextProperty = BindableProperty.Create
    (
        propertyName: nameof(Text),
        returnType: typeof(string),
        declaringType: typeof(MaterialEntry),
        defaultValue: default(string),
        defaultBindingMode: BindingMode.TwoWay,
        validateValue: null,
        propertyChanged: (bindable, oldVal, newVal) =>
        {
            var matEntry = (MaterialEntry)bindable;
            if (matEntry?.ValidatableObject != null)
            {
                // Pushes each Text change into the bound object's Value, so typing and code
                // changes both reach the validation object. With no bound object the text stays
                // only on this control.
                matEntry.ValidatableObject.Value = (string)newVal;
            }
        }
    );
    public static BindableProperty IsPasswordProperty = BindableProperty.Create
    (
        propertyName: nameof(IsPassword),
        returnType: typeof(bool),
        declaringType: typeof(MaterialEntry),
        defaultValue: false,
        defaultBindingMode: BindingMode.OneWay,
        validateValue: null,
        propertyChanged: (bindable, oldVal, newVal) =>
        {
            var controlBase = (MaterialEntry)bindable;
            controlBase.EntryField.IsPassword = (bool)newVal;
        }
    );
    public static BindableProperty KeyboardProperty = BindableProperty.Create
    (
        propertyName: nameof(Keyboard),
        returnType: typeof(Keyboard),
        declaringType: typeof(MaterialEntry),
        defaultValue: Keyboard.Text,
        defaultBindingMode: BindingMode.OneWay,
        validateValue: null,
        propertyChanged: (bindable, oldVal, newVal) =>
        {
            var controlBase = (MaterialEntry)bindable;
            // A null keyboard falls back to Keyboard.Text, the same as the default.
            controlBase.EntryField.Keyboard = (Keyboard)newVal ?? Keyboard.Text;
        }
    );
    public static BindableProperty TextBackgroundColorProperty = BindableProperty.Create
    (
        propertyName: nameof(TextBackgroundColor),
        returnType: typeof(Color),
        declaringType: typeof(MaterialEntry),
        defaultValue: Colors.Transparent,
        defaultBindingMode: BindingMode.OneWay,
        validateValue: null,
        propertyChanged: (bindable, oldVal, newVal) =>
        {
            var controlBase = (MaterialEntry)bindable;
            // Colours only the inner field; the container and bottom border keep their own
            // colours.
            controlBase.EntryField.BackgroundColor = (Color)newVal;
        }
    );
    public static BindableProperty TextColorProperty = BindableProperty.Create
    (
        propertyName: nameof(TextColor),
        returnType: typeof(Color),
        declaringType: typeof(MaterialEntry),
        defaultValue: Colors.Black,
        defaultBindingMode: BindingMode.OneWay,
        validateValue: null,
        propertyChanged: (bindable, oldVal, newVal) =>
        {
            var controlBase = (MaterialEntry)bindable;
            controlBase.EntryField.TextColor = (Color)newVal;
        }
    );
    public event EventHandler<TextChangedEventArgs> TextChanged;
    /// <summary>
    /// Each wrapper setter skips equal values, otherwise stores through SetValue, which runs the
    /// matching change callback above, then raises PropertyChanged under the property's name.
    /// </summary>
    public Color TextBackgroundColor
    {
        get => (Color)GetValue(TextBackgroundColorProperty); set
        {
            if (Equals(TextBackgroundColor, value))
            {
                return;
            }

            SetValue(TextBackgroundColorProperty, value);
            OnPropertyChanged();
        }
    }
    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty); set
        {
            if (Equals(TextColor, value))
            {
                return;
            }

            SetValue(TextColorProperty, value);
            OnPropertyChanged();
        }
    }
    public Keyboard Keyboard
    {
        get => (Keyboard)GetValue(KeyboardProperty); set
        {
            if (Equals(Keyboard, value))
            {
                return;
            }

            SetValue(KeyboardProperty, value);
            OnPropertyChanged();
        }
    }
    public bool IsPassword
    {
        get => (bool)GetValue(IsPasswordProperty); set
        {
            if (bool.Equals(IsPassword, value))
            {
                return;
            }

            SetValue(IsPasswordProperty, value);
            OnPropertyChanged();
        }
    }
    public string Text
    {
        get => (string)GetValue(TextProperty); set
        {
            // Ordinal comparison treats null and empty as different, so switching between them
            // still reaches the callback and the bound object's Value.
            if (string.Equals(Text, value, StringComparison.Ordinal))
            {
                return;
            }

            SetValue(TextProperty, value);
            OnPropertyChanged();
        }
    }
    public ValidatableObject<string> ValidatableObject
    {
        get => (ValidatableObject<string>)GetValue(ValidatableObjectProperty);
        set
        {
            if (Equals(ValidatableObject, value))
            {
                return;
            }

            SetValue(ValidatableObjectProperty, value);
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Has no change callback, so setting it changes no child control from this class; the default
    /// is Done.
    /// </summary>
    public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(propertyName: nameof(ReturnType), returnType: typeof(ReturnType), declaringType: typeof(MaterialEntry), defaultValue: ReturnType.Done, defaultBindingMode: BindingMode.OneWay);
    public ReturnType ReturnType
    {
        get => (ReturnType)GetValue(ReturnTypeProperty);
        set
        {
            if (ReturnType == value)
            {
                return;
            }

            SetValue(ReturnTypeProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Builds a new Command on every read; each one focuses the inner field.
    /// </summary>
    public override Command SetFocusCommand => new(() =>
    {
        EntryField.Focus();
    });

    protected override void UpdatePlaceholder()
    {
        base.UpdatePlaceholder();
        // The spacer gets the same formatted text so its measured size follows the placeholder's
        // content; its position is the target CalculateLayout floats the placeholder to.
        PlaceholderLabelSpacer.FormattedText = PlaceholderLabel.FormattedText;
    }
    public MaterialEntry()
    {
        // Must run first: the named children used below are created by InitializeComponent and are
        // null before it.
        InitializeComponent();
        // Fills the base class's control slots with this control's own children.
        PlaceholderLabelControl = PlaceholderLabel;
        BottomBorderControl = BottomBorder;
        ErrorLabelControl = ErrorLabel;

        // A tap anywhere on the control focuses the inner field, not only a tap on the text area.
        GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() =>
        {
            EntryField.Focus();
        })
        });

        EntryField.BindingContext = this;
        BottomBorder.BackgroundColor = DefaultColor;
        // Re-raises the inner field's TextChanged on this control, keeping the inner entry as
        // sender.
        EntryField.TextChanged += new EventHandler<TextChangedEventArgs>((s, a) =>
        {
            TextChanged?.Invoke(s, a);
        });
        FocusCommand = new Command(() =>
        {
            TextEntryField.Focus();
        });
        UnFocusCommand = new Command(() =>
        {
            TextEntryField.Unfocus();
        });
        PlaceholderLabel.GestureRecognizers.Add(new TapGestureRecognizer
        {
            Command = new Command(() =>
        {
            EntryField.Focus();
        })
        });

        AutomationProperties.SetIsInAccessibleTree(EntryField, true);
        // Screen readers take the placeholder label as the field's name.
        AutomationProperties.SetLabeledBy(EntryField, PlaceholderLabel);

        EntryField.PropertyChanged += (sender, args) =>
        {
            if (args.PropertyName == nameof(EntryField.Text))
            {
                // Only unfocused, non-empty text, as when text is set from code, triggers layout
                // here; focus changes are handled by the branch below.
                if (!EntryField.IsFocused && !string.IsNullOrEmpty(EntryField.Text))
                {
                    CalculateLayout();
                }
            }
            else if (args.PropertyName == nameof(EntryField.IsFocused))
            {
                CalculateLayout();
            }
        };

        UpdateValidation();

        // Focusing this control moves focus into the inner entry; losing focus does nothing here.
        PropertyChanged += (sender, args) =>
        {
            if (args.PropertyName == nameof(IsFocused))
            {
                if (IsFocused)
                {
                    EntryField.Focus();
                }
            }
        };
        // Runs on every Text change, including clearing, so an unfocused field that becomes empty
        // lets the label drop back to rest.
        EntryField.PropertyChanged += (_, args) =>
        {
            if (args.PropertyName == "Text")
            {
                CalculateLayout();
            }
        };

        PlaceholderLabel.PropertyChanged += (_, args) =>
        {
            // A height change moves the label's bounds, so the float offset is worked out again.
            if (args.PropertyName == "Height")
            {
                CalculateLayout();
            }
        };
    }

    protected override void CalculateLayout()
    {
        // Negative bounds give nothing to measure from, so the method returns and _labelLocation
        // stays unset until a later call.
        if (PlaceholderLabel.Bounds.X < 0 || PlaceholderLabel.Bounds.Y < 0 || PlaceholderLabel.Bounds.Width < 0 || PlaceholderLabel.Bounds.Height < 0)
        {
            return;
        }

        if (!_labelLocation.HasValue)
        {
            _labelLocation = PlaceholderLabel.Bounds.Location;
            // Anchors scaling at the left edge, so the shrunk label stays left-aligned instead of
            // shrinking toward its centre.
            PlaceholderLabel.AnchorX = 0;
        }

        // Colours are only reset while unfocused; while focused the label and border keep whatever
        // colours they last had.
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

        Point offset;
        double scaleDelta;
        bool textEntered = false;
        // Example: resting at (12, 30) with the spacer at (12, 4), a focused or non-empty field
        // gives offset (0, -26) and scale 0.8; an empty unfocused field gives (0, 0) and scale 1,
        // back to rest.
        if (EntryField.IsFocused || !string.IsNullOrEmpty(EntryField.Text))
        {
            offset = new Point(PlaceholderLabelSpacer.Bounds.Location.X - _labelLocation.Value.X, PlaceholderLabelSpacer.Bounds.Location.Y - _labelLocation.Value.Y);
            scaleDelta = 0.8;
            textEntered = true;
        }
        else
        {
            offset = new Point(0, 0);
            scaleDelta = 1;
        }

        // textEntered is true exactly when the label is being floated, and false when it returns
        // to rest.
        AnimateLabel(PlaceholderLabel, scaleDelta, offset, textEntered);
    }
}
