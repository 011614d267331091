/*
 * Lays out a label beside a switch, with a hidden error label beneath, and keeps the switch and a
 * bound ValidatableObject<bool> in step in both directions. Toggling writes Value, and the
 * callback handed to Follow copies Value onto the switch.
 */
using PublicHousingApp.Validation;

namespace PublicHousingApp.Controls.Controls.EditControls;

/// <summary>
/// A switch with its text in the placeholder label; the switch and the validatable's Value follow
/// each other.
/// </summary>
public class SwitchView : EditControlBase
{
    /// <summary>
    /// On a swap, the old validatable is released, and the new one is followed with a callback that
    /// sets IsToggled from its Value.
    /// </summary>
    public static BindableProperty ValidatableObjectProperty = BindableProperty.Create(nameof(ValidatableObject), typeof(ValidatableObject<bool>), typeof(SwitchView),
        propertyChanged: (bindable, oldVal, newVal) =>
        {
            var view = (SwitchView)bindable;
            view.StopFollowing(oldVal);
            if (newVal is ValidatableObject<bool> validatable)
                view.Follow(validatable, () => view._switch.IsToggled = validatable.Value);
        });

    readonly Switch _switch = new Switch { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };

    public SwitchView()
    {
        var label = new Label { VerticalOptions = LayoutOptions.Center, TextColor = Colors.Black };
        var errorLabel = new Label { IsVisible = false, Style = (Style)Application.Current?.Resources["ValidationErrorLabelStyle"] };
        PlaceholderLabelControl = label;
        ErrorLabelControl = errorLabel;

        // The label column takes the remaining width and the switch column sizes to the switch;
        // the error label goes under the label in a second row.
        var grid = new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) } };
        grid.Add(label, 0, 0);
        grid.Add(_switch, 1, 0);
        grid.Add(errorLabel, 0, 1);
        Content = grid;

        _switch.Toggled += (sender, args) =>
        {
            // With no validatable bound, toggling changes only the switch.
            if (ValidatableObject != null)
                ValidatableObject.Value = args.Value;
        };
        FocusCommand = new Command(() => _switch.Focus());
        UnFocusCommand = new Command(() => _switch.Unfocus());
    }

    public ValidatableObject<bool> ValidatableObject
    {
        get => (ValidatableObject<bool>)GetValue(ValidatableObjectProperty);
        set => SetValue(ValidatableObjectProperty, value);
    }

    /// <summary>
    /// Each read of SetFocusCommand builds a new command that focuses the switch.
    /// </summary>
    public override Command SetFocusCommand => new(() => _switch.Focus());
}
