/*
 * A text-entry control that mirrors a ValidatableObject<string>. When such an object is bound, its
 * Value, FirstError and IsValid are copied into Text, Error and IsValid, and a PropertyChanged
 * handler keeps copying them afterwards. Going the other way, any change to Text is written back
 * into the object's Value. Keyboard and the two colors are forwarded to the inner EntryField, and
 * OnSizeAllocated splits the height between the entry area and a fixed error row.
 */
using PublicHousingApp.Validation;
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
namespace PublicHousingApp.Controls.Controls.EditControls;

public partial class MaterialEditor : EditControlBase
{
	public static BindableProperty ValidatableObjectProperty = BindableProperty.Create(
							 "ValidatableObject", typeof(ValidatableObject<string>), typeof(MaterialEditor), null, BindingMode.TwoWay,
							 propertyChanged: (bindable, value, newValue) =>
							 {
								 var editor = (MaterialEditor)bindable;
								 var validatableObject = (ValidatableObject<string>)newValue;
								 // The previous object is passed to StopFollowing before anything
								 // is attached to the new one.
								 editor?.StopFollowing(value);
								 if (editor != null && validatableObject != null)
								 {
									 // By now ValidatableObject already returns the new object, so
									 // TextProperty's callback writes this same string back into
									 // its Value.
									 editor.Text = validatableObject.Value;
									 editor.Error = validatableObject.FirstError;
									 editor.IsValid = validatableObject.IsValid;

									 // The bound object's handler pushes its Value, FirstError
									 // and IsValid into this control until the object is
									 // replaced.
									 validatableObject.PropertyChanged += editor.ValidatableChanged = (sender, args) =>
									 {
										 if (args.PropertyName == nameof(validatableObject.Value))
										 {
											 editor.Text = validatableObject.Value;
										 }
										 else if (args.PropertyName == nameof(validatableObject.FirstError))
										 {
											 editor.Error = validatableObject.FirstError;
										 }
										 else if (args.PropertyName == nameof(validatableObject.IsValid))
										 {
											 editor.IsValid = validatableObject.IsValid;
										 }
									 };
                            }
						 });

	/// <summary>
	/// The write-back cannot loop. When the object's handler sets Text to the same string, the
	/// ordinal check in the Text setter returns early.
	/// </summary>
	public static BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(MaterialEditor), null, BindingMode.TwoWay,
		propertyChanged: (bindable, value, newValue) =>
		{
			var editor = (MaterialEditor)bindable;
			if (editor?.ValidatableObject != null)
			{
				editor.ValidatableObject.Value = (string)newValue;
			}
		});

	/// <summary>
	/// Keyboard.Default is replaced by Keyboard.Text on the inner field, and every other keyboard
	/// passes through unchanged.
	/// </summary>
	public static BindableProperty KeyboardProperty = BindableProperty.Create("Keyboard", typeof(Keyboard), typeof(MaterialEditor), Keyboard.Text, propertyChanged: (bindable, oldVal, newVal) => ((MaterialEditor)bindable).EntryField.Keyboard = (Keyboard)newVal == Keyboard.Default ? Keyboard.Text : (Keyboard)newVal, defaultBindingMode: BindingMode.OneWay);
	public static BindableProperty TextBackgroundColorProperty = BindableProperty.Create("TextBackgroundColor", typeof(Color), typeof(MaterialEditor), Colors.Transparent, propertyChanged: (bindable, oldVal, newVal) => ((MaterialEditor)bindable).EntryField.BackgroundColor = (Color)newVal, defaultBindingMode: BindingMode.OneWay);
	public static BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(MaterialEditor), Colors.Black, propertyChanged: (bindable, oldVal, newVal) => ((MaterialEditor)bindable).EntryField.TextColor = (Color)newVal, defaultBindingMode: BindingMode.OneWay);
	private readonly Point _labelLocation;
	public event EventHandler<TextChangedEventArgs> TextChanged;


	public Color TextBackgroundColor
	{
		get { return (Color)GetValue(TextBackgroundColorProperty); }
		set
		{
			// Each setter returns early on an equal value. Otherwise it stores the value and
			// raises PropertyChanged under the property's own name.
			if (Equals(TextBackgroundColor, value)) { return; }
			SetValue(TextBackgroundColorProperty, value);
			OnPropertyChanged();
		}
	}

	public Color TextColor
	{
		get { return (Color)GetValue(TextColorProperty); }
		set
		{
			if (Equals(TextColor, value))
			{ return; }
			SetValue(TextColorProperty, value);
			OnPropertyChanged();
		}
	}

	public Keyboard Keyboard
	{
		get { return (Keyboard)GetValue(KeyboardProperty); }
		set
		{
			if (Equals(Keyboard, value))
			{ return; }
			SetValue(KeyboardProperty, value);
			OnPropertyChanged();
		}
	}

	public string Text
	{
		get { return (string)GetValue(TextProperty); }
		set
		{
			if (string.Equals(Text, value, StringComparison.Ordinal))
			{ return; }
			SetValue(TextProperty, value);
			OnPropertyChanged();
		}
	}

	public ValidatableObject<string> ValidatableObject
	{
		get { return (ValidatableObject<string>)GetValue(ValidatableObjectProperty); }
		set
		{
			if (Equals(ValidatableObject, value))
			{ return; }
			SetValue(ValidatableObjectProperty, value);
			OnPropertyChanged();
		}
	}

	/// <summary>
	/// Each read builds a fresh Command that focuses the inner field.
	/// </summary>
	public override Command SetFocusCommand => new Command(() => EntryField.Focus());

	protected override void OnSizeAllocated(double width, double height)
	{
		int errorLabelHeight = 27;
		// For a height of 100, the entry starts at y 3 and is 70 tall, the background is 73 tall,
		// and the error label sits at y 73 with height 27.
		AbsoluteLayout.SetLayoutBounds(EntryField, new Rect(0, 3, 1, (int)Math.Round(height - (errorLabelHeight + 3), 0)));
		AbsoluteLayout.SetLayoutBounds(Background, new Rect(0, 0, 1, (int)Math.Round(height - errorLabelHeight, 0)));
		AbsoluteLayout.SetLayoutBounds(ErrorLabel, new Rect(0, height - errorLabelHeight, 1, errorLabelHeight));
		base.OnSizeAllocated(width, height);
	}

	public MaterialEditor()
	{
		InitializeComponent();
		PlaceholderLabelControl = PlaceholderLabel;
		ErrorLabelControl = ErrorLabel;
		// Tapping anywhere on the control, like tapping the placeholder, focuses the inner field.
		GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => EntryField.Focus()) });
		// Records the placeholder's position as it stands right after InitializeComponent.
		_labelLocation = new Point(PlaceholderLabel.X, PlaceholderLabel.Y);
		// Scaling and rotation of the placeholder now pivot from its top-left corner.
		PlaceholderLabel.AnchorX = 0;
		PlaceholderLabel.AnchorY = 0;
		// Bindings declared on EntryField resolve against this control's properties.
		EntryField.BindingContext = this;

		AutomationProperties.SetIsInAccessibleTree(EntryField, true);
		// Screen readers announce the entry using the placeholder label.
		AutomationProperties.SetLabeledBy(EntryField, PlaceholderLabel);

		EntryField.TextChanged += (s, a) =>
		{
			// Re-raises the inner field's TextChanged with the inner field as sender.
			TextChanged?.Invoke(s, a);
		};

		FocusCommand = new Command(() => EntryField.Focus());
		UnFocusCommand = new Command(() => EntryField.Unfocus());

		PlaceholderLabel.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => EntryField.Focus()) });
		PropertyChanged += (sender, args) =>
		{
			if (args.PropertyName == "HeightRequest")
			{
				// Mirrors this control's HeightRequest onto the inner field each time it changes.
				EntryField.HeightRequest = this.HeightRequest;
			}
		};

		EntryField.PropertyChanged += (sender, args) =>
		{
			// The layout is recalculated when non-empty text arrives while the field is unfocused,
			// and on every focus change. Text typed while focused does not trigger it.
			if (args.PropertyName == "Text" && !EntryField.IsFocused && !string.IsNullOrEmpty(EntryField.Text))
			{
				CalculateLayout();
			}
			else if (args.PropertyName == "IsFocused")
			{
				CalculateLayout();
			}
		};
		UpdateValidation();
	}
}
