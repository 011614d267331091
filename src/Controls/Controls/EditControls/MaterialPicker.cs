/*
 * Wraps a MAUI Picker with a scaled placeholder label, a one-unit bottom line and a hidden error
 * label, which it hands to EditControlBase. Each selection writes the bound ValidatableObject.
 * ShowValue reads it back: it is handed to Follow for each new validatable and is also rerun when
 * the items change, since a match needs both the value and the items.
 */
using PublicHousingApp.Classes;
using PublicHousingApp.Validation;

namespace PublicHousingApp.Controls.Controls.EditControls;

/// <summary>
/// A picker of PickerItems under its placeholder; the chosen item and the validatable's Value
/// follow each other, matched by Id so that a draft read back from its file shows its choice.
/// </summary>
public class MaterialPicker : EditControlBase
{
    /// <summary>
    /// When the validatable is swapped, the old one is released through StopFollowing, and the new
    /// one is followed with ShowValue as its callback.
    /// </summary>
    public static BindableProperty ValidatableObjectProperty = BindableProperty.Create(nameof(ValidatableObject), typeof(ValidatableObject<PickerItem>), typeof(MaterialPicker),
        propertyChanged: (bindable, oldVal, newVal) =>
        {
            var picker = (MaterialPicker)bindable;
            picker.StopFollowing(oldVal);
            if (newVal is ValidatableObject<PickerItem> validatable)
                picker.Follow(validatable, picker.ShowValue);
        });

    public static BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<object>), typeof(MaterialPicker),
        propertyChanged: (bindable, oldVal, newVal) =>
        {
            var picker = (MaterialPicker)bindable;
            // The items are copied into a list, and a null source clears them; ShowValue then
            // reselects, because a value set before the items arrived can only be matched now.
            picker._picker.ItemsSource = ((IEnumerable<object>)newVal)?.ToList();
            picker.ShowValue();
        });

    public static BindableProperty ItemDisplayBindingProperty = BindableProperty.Create(nameof(ItemDisplayBinding), typeof(string), typeof(MaterialPicker),
        propertyChanged: (bindable, oldVal, newVal) =>
            ((MaterialPicker)bindable)._picker.ItemDisplayBinding = newVal == null ? null : new Binding((string)newVal));

    readonly Picker _picker = new Picker();

    public MaterialPicker()
    {
        // AnchorX 0 makes the scaling keep the label's left edge in place.
        var label = new Label { TextColor = Colors.Black, Scale = ScaleFactor, AnchorX = 0 };
        var border = new BoxView { HeightRequest = 1 };
        var errorLabel = new Label { IsVisible = false, Style = (Style)Application.Current?.Resources["ValidationErrorLabelStyle"] };
        PlaceholderLabelControl = label;
        BottomBorderControl = border;
        ErrorLabelControl = errorLabel;
        Content = new VerticalStackLayout { Children = { label, _picker, border, errorLabel } };

        _picker.SelectedIndexChanged += (sender, args) =>
        {
            // Only a PickerItem selection is written back, so a cleared selection leaves Value
            // unchanged.
            if (ValidatableObject != null && _picker.SelectedItem is PickerItem item)
                ValidatableObject.Value = item;
        };
        FocusCommand = new Command(() => _picker.Focus());
        UnFocusCommand = new Command(() => _picker.Unfocus());
    }

    public ValidatableObject<PickerItem> ValidatableObject
    {
        get => (ValidatableObject<PickerItem>)GetValue(ValidatableObjectProperty);
        set => SetValue(ValidatableObjectProperty, value);
    }

    public IEnumerable<object> ItemsSource
    {
        get => (IEnumerable<object>)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public string ItemDisplayBinding
    {
        get => (string)GetValue(ItemDisplayBindingProperty);
        set => SetValue(ItemDisplayBindingProperty, value);
    }

    public override Command SetFocusCommand => new(() => _picker.Focus());

    /// <summary>
    /// Matching by Id, not by reference, lets a deserialised item with Id 2 select the list's item
    /// with Id 2. If the index changes, SelectedIndexChanged writes the list's own instance back
    /// into Value. A null value, no match or no items sets SelectedItem to null.
    /// </summary>
    void ShowValue()
    {
        var id = ValidatableObject?.Value?.Id;
        _picker.SelectedItem = _picker.ItemsSource?.OfType<PickerItem>().FirstOrDefault(i => i.Id == id);
    }
}
