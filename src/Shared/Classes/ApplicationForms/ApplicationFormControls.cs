/*
 * Describes the entries of an application form as bindable objects. Each class holds the settings
 * a view needs for one kind of input, such as a list, picker, switch, text field or title, and
 * inherits change notification from EntryBase. Every property setter returns early when the new
 * value equals the stored one. Otherwise it stores the value and calls OnPropertyChanged with the
 * property's name, so listeners hear only real changes. TextEntryBase carries the shared text,
 * keyboard, return-key and completion settings, and TextEntry, MarginEntry and TitleEntry build on
 * it, while ListEntry, SwitchEntry and ValidationLabel derive straight from EntryBase.
 */
using System.Collections;
using PublicHousingApp.Validation;

namespace PublicHousingApp.Shared.Classes.ApplicationForms;

public class ListEntry : EntryBase
{
    private IList itemsSource;
    public IList ItemsSource
    {
        get => itemsSource;
        set
        {
            // Equals uses the list's own Equals, so assigning a different list instance raises a
            // change even when it holds the same items, unless that list type overrides Equals.
            if (Equals(itemsSource, value))
                return;
            itemsSource = value;
            OnPropertyChanged(nameof(ItemsSource));
        }
    }

    private DataTemplate _itemTemplate;
    public DataTemplate ItemTemplate
    {
        get => _itemTemplate;
        set
        {
            if (Equals(_itemTemplate, value))
                return;
            _itemTemplate = value;
            OnPropertyChanged(nameof(ItemTemplate));
        }
    }
}

public class MarginEntry : TextEntry
{
    /// <summary>
    /// Kept apart from the MultiLineHeight inherited from TextEntry, and starts at 0 until set.
    /// </summary>
    private int _height;
    public int Height
    {
        get { return _height; }
        set
        {
            if (_height == value)
                return;
            _height = value;
            OnPropertyChanged(nameof(Height));
        }
    }
}

public class PickerEntry : TextEntry
{
    private IEnumerable<object> items;

    public IEnumerable<object> Items
    {
        get => items;
        set
        {
            if (Equals(items, value))
                return;
            items = value;
            OnPropertyChanged(nameof(Items));
        }
    }

    private string displayMember;
    public string DisplayMember
    {
        get => displayMember;
        set
        {
            // Ordinal comparison, so member names that differ only by letter case count as a
            // change and raise a notification.
            if (string.Equals(displayMember, value, StringComparison.Ordinal)) return;
            displayMember = value;
            OnPropertyChanged(nameof(DisplayMember));
        }
    }

    private string _valueMember;
    public string ValueMember
    {
        get => _valueMember;
        set
        {
            if (string.Equals(_valueMember, value, StringComparison.Ordinal)) return;
            _valueMember = value;
            OnPropertyChanged(nameof(ValueMember));
        }
    }
}


public class SwitchEntry : EntryBase
{
    private string _text;
    public bool _isToggled;

    /// <summary>
    /// A separate Text, because SwitchEntry derives straight from EntryBase and does not inherit
    /// the one in TextEntryBase.
    /// </summary>
    public string Text
    {
        get => _text;
        set
        {
            if (string.Equals(_text, value, StringComparison.Ordinal))
                return;
            _text = value;
            OnPropertyChanged(nameof(Text));
        }
    }

    public bool IsToggled
    {
        get => _isToggled;
        set
        {
            // A repeated set of the same value returns here, so the validator is not touched
            // either.
            if (_isToggled == value) return;
            // The validator receives the new value before the field changes and the notification
            // fires, so anything reacting to IsToggled already sees validation for the new value;
            // going from false to true sets Value to true first. When Validatable is null or is
            // not a ValidatableObject<bool>, only the field and notification change.
            if (Validatable is ValidatableObject<bool> validatableObject)
                validatableObject.Value = value;
            _isToggled = value;
            OnPropertyChanged(nameof(IsToggled));
        }
    }
}

public class TextEntry : TextEntryBase
{
    private string placeholderValue;
    public string Placeholder
    {
        get => placeholderValue;
        set
        {
            if (string.Equals(placeholderValue, value, StringComparison.Ordinal)) return;

            placeholderValue = value;
            OnPropertyChanged(nameof(Placeholder));
        }
    }

    private bool _multiLine;
    public bool MultiLine
    {
        get { return _multiLine; }
        set
        {
            if (_multiLine == value)
                return;
            _multiLine = value;
            OnPropertyChanged(nameof(MultiLine));
        }
    }

    /// <summary>
    /// Defaults to 100 until set, and the setter does not check MultiLine, so the value is kept
    /// whether or not multi-line mode is on.
    /// </summary>
    private int multiLineHeight = 100;
    public int MultiLineHeight
    {
        get { return multiLineHeight; }
        set
        {
            if (multiLineHeight == value)
                return;
            multiLineHeight = value;
            OnPropertyChanged(nameof(MultiLineHeight));
        }
    }
}

public class TextEntryBase : EntryBase
{
    private string _text;
    private Keyboard _keyboard;
    private Command _completedCommand;
    private ReturnType _returnType;

    public string Text
    {
        get => _text;
        set
        {
            if (string.Equals(_text, value, StringComparison.Ordinal))
                return;
            _text = value;
            OnPropertyChanged(nameof(Text));
        }
    }

    public Keyboard Keyboard
    {
        get { return _keyboard; }
        set
        {
            if (Equals(_keyboard, value))
                return;
            _keyboard = value;
            OnPropertyChanged(nameof(Keyboard));
        }
    }

    public Command CompletedCommand
    {
        get { return _completedCommand; }
        set
        {
            if (Equals(_completedCommand, value))
                return;
            _completedCommand = value;
            OnPropertyChanged(nameof(CompletedCommand));
        }
    }

    public ReturnType ReturnType
    {
        get { return _returnType; }
        set
        {
            if (_returnType == value)
                return;
            _returnType = value;
            OnPropertyChanged(nameof(ReturnType));
        }
    }
}

public class ValidationLabel : EntryBase
{
    public ValidationLabel()
    {
        // Every new label starts with IsRequired set to true.
        IsRequired = true;
    }
}

/// <summary>
/// Builds on TextEntryBase rather than TextEntry, so a title has text, keyboard and return settings
/// but no placeholder or multi-line options.
/// </summary>
public class TitleEntry : TextEntryBase
{
    private TitleType _titleType;
    public TitleType TitleType
    {
        get { return _titleType; }
        set
        {
            if (_titleType == value)
                return;
            _titleType = value;
            OnPropertyChanged(nameof(TitleType));
        }
    }
}
