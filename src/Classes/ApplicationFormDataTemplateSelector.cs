/*
 * Supplies the view for each application form entry in a bound list. The constructor builds one
 * DataTemplate per entry kind, and OnSelectTemplate returns one of them based on the entry's
 * runtime type name. Each template creates a control and binds its properties by name to the
 * entry, which is the binding context. Most controls pass through AddInfoButton, which wraps the
 * control in a grid next to an info icon; tapping the icon shows the entry's InfoText in a dialog.
 * Items that don't match a known type get the title label template.
 */
using PublicHousingApp.Controls;
using PublicHousingApp.Controls.Controls.EditControls;
using PublicHousingApp.Controls.Converters;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using Colors = Microsoft.Maui.Graphics.Colors;

namespace PublicHousingApp.Classes;

public class ApplicationFormDataTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Each template is built once and shared by every row. Its factory lambda runs for each
    /// realized item, so every row gets its own control instances, and their bindings resolve
    /// against that row's entry.
    /// </summary>
    private readonly DataTemplate _textTemplate;
    private readonly DataTemplate _multiLineTextTemplate;
    private readonly DataTemplate _dateTemplate;
    private readonly DataTemplate _labelTemplate;
    private readonly DataTemplate _attachmentsTemplate;
    private readonly DataTemplate _autocompleteTemplate;
    private readonly DataTemplate _switchTemplate;
    private readonly DataTemplate _pickerTemplate;
    private readonly DataTemplate _validationTemplate;
    private readonly DataTemplate _buttonTemplate;
    private readonly DataTemplate _listTemplate;
    private readonly DataTemplate _marginTemplate;
    
    public ApplicationFormDataTemplateSelector()
    {
        // Single-line text input. Text is TwoWay, so typing writes the value back into the entry,
        // and Validatable gives the control the object whose errors it shows.
        _textTemplate = new DataTemplate(() =>
        {
            var editor = new MaterialEntry
            {
                HorizontalOptions = LayoutOptions.Fill
            };
            
            editor.SetBinding(EditControlBase.PlaceholderProperty, "Placeholder");
            editor.SetBinding(MaterialEntry.TextProperty, "Text", BindingMode.TwoWay);
            editor.SetBinding(MaterialEntry.KeyboardProperty, "Keyboard");
            editor.SetBinding(MaterialEntry.ValidatableObjectProperty, "Validatable");
            editor.SetBinding(EditControlBase.IsRequiredProperty, "IsRequired");
            editor.SetBinding(EditControlBase.IndentProperty, "Indent");
            editor.SetBinding(MaterialEntry.ReturnTypeProperty, "ReturnType");
            editor.SetBinding(EditControlBase.CompletedCommandProperty, "CompletedCommand");
            // OneWayToSource pushes the control's own command values into the entry's FocusCommand
            // and UnFocusCommand properties. The entry then holds commands produced by this
            // control, not the other way round.
            editor.SetBinding(EditControlBase.FocusCommandProperty, "FocusCommand", BindingMode.OneWayToSource);
            editor.SetBinding(EditControlBase.UnFocusCommandProperty, "UnFocusCommand", BindingMode.OneWayToSource);

            return AddInfoButton(editor);
        });
        
        // Multi-line input. It uses the same bindings as the single-line template, plus
        // MultiLineHeight bound to HeightRequest to set the editor's height.
        _multiLineTextTemplate = new DataTemplate(() =>
        {
            var editor = new MaterialEditor
            {
                HorizontalOptions = LayoutOptions.Fill
            };
            
            editor.SetBinding(EditControlBase.PlaceholderProperty, "Placeholder");
            editor.SetBinding(MaterialEditor.TextProperty, "Text", BindingMode.TwoWay);
            editor.SetBinding(MaterialEditor.KeyboardProperty, "Keyboard");
            editor.SetBinding(MaterialEditor.ValidatableObjectProperty, "Validatable");
            editor.SetBinding(VisualElement.HeightRequestProperty, "MultiLineHeight");
            editor.SetBinding(EditControlBase.IsRequiredProperty, "IsRequired");
            editor.SetBinding(EditControlBase.IndentProperty, "Indent");
            editor.SetBinding(MaterialEntry.ReturnTypeProperty, "ReturnType");
            editor.SetBinding(EditControlBase.CompletedCommandProperty, "CompletedCommand");
            editor.SetBinding(EditControlBase.FocusCommandProperty, "FocusCommand", BindingMode.OneWayToSource);
            editor.SetBinding(EditControlBase.UnFocusCommandProperty, "UnFocusCommand", BindingMode.OneWayToSource);

            return AddInfoButton(editor);
        });

        _dateTemplate = new DataTemplate(() =>
        {
            var datePicker = new MaterialDatePicker
            {
                HorizontalOptions = LayoutOptions.Fill
            };
            
            datePicker.SetBinding(EditControlBase.PlaceholderProperty, "Placeholder");
            // The selected date flows both ways through DateTime, while DefaultDate only flows
            // from the entry to the picker.
            datePicker.SetBinding(MaterialDatePicker.DateProperty, "DateTime", BindingMode.TwoWay);
            datePicker.SetBinding(MaterialDatePicker.DefaultDateProperty, "DefaultDate", BindingMode.OneWay);
            datePicker.SetBinding(MaterialDatePicker.ValidatableObjectProperty, "Validatable");
            datePicker.SetBinding(EditControlBase.IsRequiredProperty, "IsRequired");
            datePicker.SetBinding(EditControlBase.IndentProperty, "Indent");
            datePicker.SetBinding(EditControlBase.FocusCommandProperty, "FocusCommand", BindingMode.OneWayToSource);
            datePicker.SetBinding(EditControlBase.UnFocusCommandProperty, "UnFocusCommand", BindingMode.OneWayToSource);

            return AddInfoButton(datePicker);
        });
        
        _labelTemplate = new DataTemplate(() =>
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                MaximumWidthRequest = GetWidth(),
                LineBreakMode = LineBreakMode.WordWrap
            };
            
            label.SetBinding(Label.TextProperty, "Text");
            // TitleType drives both font size and font attributes through converters, so one entry
            // value sets the heading style.
            label.SetBinding(Label.FontSizeProperty, "TitleType", converter: new TitleTypeFontSizeConverter());
            label.SetBinding(Label.FontAttributesProperty, "TitleType", converter: new TitleTypeFontAttributesConverter());
            
            return AddInfoButton(label);
        });
        
        // Not wrapped by AddInfoButton, so attachment rows get no info icon, and no IsVisible or
        // Margin binding to the entry.
        _attachmentsTemplate = new DataTemplate(() =>
        {
            var editor = new AttachmentEditor
            {
                VerticalOptions = LayoutOptions.Fill
            };
            
            editor.SetBinding(AttachmentEditor.ItemsSourceProperty, "Attachments");
            editor.SetBinding(AttachmentEditor.AddAttachmentCommandProperty, "AddAttachmentCommand");

            return editor;
        });
        
        _autocompleteTemplate = new DataTemplate(() =>
        {
            var editor = new MaterialAutoComplete
            {
                HorizontalOptions = LayoutOptions.Fill
            };
            
             // Each suggestion is shown as a plain label. The "." path binds the label to the
             // suggestion item itself, so the item's string form is displayed.
             editor.SuggestionItemTemplate = new DataTemplate(() => 
                {
                    Label label = new Label();
                    label.Margin = 5;
                    label.HorizontalOptions = LayoutOptions.Fill;
                    label.VerticalOptions = LayoutOptions.Center;
                    label.BackgroundColor = Colors.White;
                    label.SetBinding(Label.TextProperty, ".");

                    return label;
                });
                
                editor.SetBinding(MaterialEntry.ValidatableObjectProperty, "Validatable");
                editor.SetBinding(MaterialAutoComplete.ItemsSourceProperty, "ItemsSource");
                // The entry can supply both a fixed ItemsSource and an ItemsSourceDelegate; both
                // are passed through to the control.
                editor.SetBinding(MaterialAutoComplete.ItemsSourceDelegateProperty, "ItemsSourceDelegate");
                editor.SetBinding(EditControlBase.PlaceholderProperty, "Placeholder");
                editor.SetBinding(EditControlBase.IsRequiredProperty, "IsRequired");
                editor.SetBinding(EditControlBase.IndentProperty, "Indent");
                editor.SetBinding(MaterialEntry.ReturnTypeProperty, "ReturnType");
                editor.SetBinding(EditControlBase.CompletedCommandProperty, "CompletedCommand");
                editor.SetBinding(EditControlBase.FocusCommandProperty, "FocusCommand", BindingMode.OneWayToSource);
                editor.SetBinding(EditControlBase.UnFocusCommandProperty, "UnFocusCommand", BindingMode.OneWayToSource);

            return AddInfoButton(editor);
        });
        
        _switchTemplate = new DataTemplate(() =>
        {
            var editor = new SwitchView
            {
                HorizontalOptions = LayoutOptions.Fill,
            };
            
            editor.SetBinding(SwitchView.ValidatableObjectProperty, "Validatable");
            editor.SetBinding(EditControlBase.IsRequiredProperty, "IsRequired");
            // A switch has no separate placeholder, so the entry's Text is bound as the
            // placeholder and serves as the switch's caption.
            editor.SetBinding(EditControlBase.PlaceholderProperty, "Text");
            editor.SetBinding(EditControlBase.IndentProperty, "Indent");
            editor.SetBinding(EditControlBase.FocusCommandProperty, "FocusCommand", BindingMode.OneWayToSource);
            editor.SetBinding(EditControlBase.UnFocusCommandProperty, "UnFocusCommand", BindingMode.OneWayToSource);

            return AddInfoButton(editor);
        });
        
        _pickerTemplate = new DataTemplate(() =>
        {
            var editor = new MaterialPicker
            {
                HorizontalOptions = LayoutOptions.Fill,
            };

            editor.SetBinding(MaterialPicker.ItemsSourceProperty, "Items");
            editor.SetBinding(MaterialPicker.ValidatableObjectProperty, "Validatable");
            editor.SetBinding(EditControlBase.IsRequiredProperty, "IsRequired");
            editor.SetBinding(EditControlBase.PlaceholderProperty, "Placeholder");        
            editor.SetBinding(EditControlBase.IndentProperty, "Indent");
            // DisplayMember from the entry becomes the picker's ItemDisplayBinding, which decides
            // what each item in Items shows in the list.
            editor.SetBinding(MaterialPicker.ItemDisplayBindingProperty, "DisplayMember");
            editor.SetBinding(EditControlBase.FocusCommandProperty, "FocusCommand", BindingMode.OneWayToSource);
            editor.SetBinding(EditControlBase.UnFocusCommandProperty, "UnFocusCommand", BindingMode.OneWayToSource);

            return AddInfoButton(editor);
        });
        
        _validationTemplate = new DataTemplate(() =>
        {
            var editor = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                Style = (Style)Application.Current.Resources["ValidationErrorLabelStyle"]
            };
            
            editor.SetBinding(Label.TextProperty, "Validatable.FirstError");
            // The label is visible only while Validatable.IsValid is false. The wrapper from
            // AddInfoButton is also bound to the entry's IsVisible, so both conditions must hold
            // for the error to show.
            editor.SetBinding(VisualElement.IsVisibleProperty, "Validatable.IsValid", converter: new NotConverter());

            return AddInfoButton(editor);
        });
        
        _buttonTemplate = new DataTemplate(() =>
        {
            var editor = new Button
            {
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                CornerRadius = 20,
                WidthRequest = 230,
                BackgroundColor = (Color)Application.Current.Resources["AcceptColor"],
                TextColor = Colors.White
            };
            
            editor.SetBinding(Button.TextProperty, "Text");
            editor.SetBinding(Button.CommandProperty, "Command");
            editor.SetBinding(Button.CommandParameterProperty, "CommandParameter");
            editor.SetBinding(EditControlBase.FocusCommandProperty, "FocusCommand", BindingMode.OneWayToSource);
            editor.SetBinding(EditControlBase.UnFocusCommandProperty, "UnFocusCommand", BindingMode.OneWayToSource);

            return AddInfoButton(editor);
        });
        
        _listTemplate = new DataTemplate(() =>
        {
            var editor = new RepeaterView
            {
                HorizontalOptions = LayoutOptions.Fill
            };
            
            editor.SetBinding(RepeaterView.ItemsSourceProperty, "ItemsSource");
            // The entry supplies the ItemTemplate for its nested items, so those items are not
            // routed through this selector unless the entry passes it in.
            editor.SetBinding(RepeaterView.ItemTemplateProperty, "ItemTemplate");

            return editor;
        });
        
        // A vertical spacer: a transparent box whose height comes from the entry's Height.
        _marginTemplate = new DataTemplate(() =>
        {
            var editor = new BoxView()
            {
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Colors.Transparent
            };
            
            editor.SetBinding(VisualElement.HeightRequestProperty, "Height");

            return editor;
        });
    }

    /// <summary>
    /// Returns 90% of the main display's width in device-independent units, rounded up. For
    /// example, 1080 pixels at density 2.75 gives 392.73; times 0.9 is 353.45, so the result is
    /// 354.
    /// </summary>
    private int GetWidth()
    {
        var displayInfo = DeviceDisplay.MainDisplayInfo;
        return (int)Math.Ceiling((displayInfo.Width / displayInfo.Density) * 0.9);
    }

    /// <summary>
    /// Wraps a control in a two-column grid. The star column gives the control all remaining width,
    /// and the auto column is sized to the info icon. The entry's IsVisible hides the whole
    /// wrapper, and its Margin is applied to the inner control.
    /// </summary>
    private View AddInfoButton(View editor)
    {
        var gridWrapper = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill
        };
        gridWrapper.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
        gridWrapper.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
        gridWrapper.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

        editor.SetBinding(View.MarginProperty, "Margin");
                
        // Added without a row or column, so the control sits in row 0, column 0.
        gridWrapper.Children.Add(editor);
                
        var faLabel = new faLabel
        {
            Text = "\uF05A",
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center,
            FontSize = DeviceInfo.Current.Platform == DevicePlatform.WinUI ? 26 : 24,
            Margin = new Thickness(10,0,0,0)
        };

        // The icon is shown only when the converter reports InfoText as not empty, so entries
        // without info text get an empty second column.
        faLabel.SetBinding(VisualElement.IsVisibleProperty, "InfoText", converter: new StringIsNotEmptyConverter());

        var tapRecognizer = new TapGestureRecognizer
        {
            Command = new Command(async (msg) => await AcrCustom.GetAcrDialog().AlertAsync((string)msg))
        };
                    
        tapRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, "InfoText");

        faLabel.GestureRecognizers.Add(tapRecognizer);

        // Places the icon in column 1, row 0, to the right of the control.
        gridWrapper.Add(faLabel, 1, 0);
        
        return gridWrapper;
    }

    /// <summary>
    /// Matches on the runtime type's simple Name, not on type identity. A subclass of TextEntry has
    /// a different Name and falls through to the label template. Any EntryBase type whose simple
    /// name matches one of the cases also matches, even if it is from another namespace.
    /// </summary>
    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        if (item is EntryBase p)
        {
            switch (item.GetType().Name)
            {
                case nameof(TextEntry): 
                    var textBoxEntry = item as TextEntry;
                    // The as-cast plus null check covers a type that shares the name TextEntry
                    // without being this TextEntry: that case gets the single-line template. For a
                    // real TextEntry, MultiLine true selects the editor, and false selects the
                    // single-line entry.
                    return textBoxEntry != null && textBoxEntry.MultiLine ? _multiLineTextTemplate : _textTemplate;
                
                case nameof(DateEntry): return _dateTemplate;
                case nameof(TitleEntry): return _labelTemplate;
                case nameof(AttachmentEntry): return _attachmentsTemplate;
                case nameof(AutocompleteEntry): return _autocompleteTemplate;
                case nameof(SwitchEntry): return _switchTemplate;
                case nameof(PickerEntry): return _pickerTemplate;
                case nameof(ValidationLabel): return _validationTemplate;
                case nameof(ButtonEntry): return _buttonTemplate;
                case nameof(ListEntry): return _listTemplate;
                case nameof(MarginEntry): return _marginTemplate;
            }
        }
        
        // Used for anything that isn't an EntryBase and for unmatched type names. The label binds
        // Text and TitleType, so other items show whatever those paths resolve to.
        return _labelTemplate;
    }
    
}
