/*
 * Provides the shared base for labeled edit controls: bindable properties for placeholder, error,
 * colors, indent, validity and commands, plus helpers that redraw a bottom border, an error label
 * and the placeholder text. Property change callbacks route into UpdateValidation and
 * UpdatePlaceholder, which act on view fields that are protected and not assigned in this class.
 * Follow ties the control to an IValidity object, pushing its value, first error and validity in
 * now and on each later change, and StopFollowing detaches that handler. AnimateLabel scales and
 * moves a floating placeholder, or jumps straight to the end state when the app has animations
 * disabled.
 */
using System;
using Microsoft.Maui.Controls.Xaml;
using PublicHousingApp.Validation;

namespace PublicHousingApp.Controls.Controls.EditControls;

public abstract class EditControlBase : ContentView
{
    /// <summary>
    /// A Placeholder change rebuilds the label text through UpdatePlaceholder; like Error, it binds
    /// two-way by default.
    /// </summary>
    public static BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string),
        typeof(EditControlBase), null, BindingMode.TwoWay, null,
        (bindable, oldVal, newval) => { ((EditControlBase)bindable).UpdatePlaceholder(); }, null, null);

    public static BindableProperty ErrorProperty = BindableProperty.Create(nameof(Error), typeof(string),
        typeof(EditControlBase), null, BindingMode.TwoWay);

    public static BindableProperty AccentColorProperty = BindableProperty.Create(nameof(AccentColor), typeof(Color),
        typeof(EditControlBase), Color.FromRgb(43, 11, 152), defaultBindingMode: BindingMode.OneWay);

    /// <summary>
    /// Both updates are needed: the border uses InvalidColor while invalid, and the required
    /// asterisk span is drawn in InvalidColor.
    /// </summary>
    public static BindableProperty InvalidColorProperty = BindableProperty.Create(nameof(InvalidColor), typeof(Color),
        typeof(EditControlBase), Colors.Red, defaultBindingMode: BindingMode.OneWay,
        propertyChanged: (bindable, oldVal, newVal) =>
        {
            var editControlBase = ((EditControlBase)bindable);
            editControlBase.UpdateValidation();
            editControlBase.UpdatePlaceholder();
        });

    public static BindableProperty DefaultColorProperty = BindableProperty.Create(nameof(DefaultColor), typeof(Color),
        typeof(EditControlBase), Colors.Gray, defaultBindingMode: BindingMode.OneWay,
        propertyChanged: (bindable, oldVal, newVal) => { ((EditControlBase)bindable).UpdateValidation(); });

    public static BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor),
        typeof(Color), typeof(EditControlBase), Colors.Gray, defaultBindingMode: BindingMode.OneWay,
        propertyChanged: (bindable, oldVal, newVal) => { ((EditControlBase)bindable).UpdatePlaceholder(); });

    /// <summary>
    /// Defaults to true; a change recolors the border and shows or hides the error label.
    /// </summary>
    public static BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool),
        typeof(EditControlBase), true, defaultBindingMode: BindingMode.OneWay,
        propertyChanged: ((bindable, oldVal, newVal) => { ((EditControlBase)bindable).UpdateValidation(); }));

    /// <summary>
    /// A change adds or removes the asterisk span after the placeholder text.
    /// </summary>
    public static BindableProperty IsRequiredProperty = BindableProperty.Create(nameof(IsRequired), typeof(bool),
        typeof(EditControlBase), false, defaultBindingMode: BindingMode.OneWay,
        propertyChanged: ((bindable, oldVal, newVal) => { ((EditControlBase)bindable).UpdatePlaceholder(); }));

    /// <summary>
    /// Each indent level adds 15 units of left margin, so Indent 2 gives a Thickness of (30, 0, 0,
    /// 0); the other margin sides are reset to 0.
    /// </summary>
    public static BindableProperty IndentProperty = BindableProperty.Create(nameof(Indent), typeof(int),
        typeof(EditControlBase), 0, defaultBindingMode: BindingMode.OneWay,
        propertyChanged: ((bindable, oldVal, newVal) => { ((EditControlBase)bindable).Margin = new Thickness(15 * (int)newVal, 0, 0, 0); }));

    public static BindableProperty CompletedCommandProperty = BindableProperty.Create(nameof(CompletedCommand),
        typeof(Command), typeof(EditControlBase));

    public static BindableProperty FocusCommandProperty = BindableProperty.Create(nameof(FocusCommand), typeof(Command),
        typeof(EditControlBase));

    public static BindableProperty UnFocusCommandProperty = BindableProperty.Create(nameof(UnFocusCommand),
        typeof(Command), typeof(EditControlBase));

    /// <summary>
    /// UpdateValidation skips whichever of these views are null, while UpdatePlaceholder reads
    /// PlaceholderLabelControl without a check.
    /// </summary>
    protected View EditControl;
    protected BoxView BottomBorderControl;
    protected Label ErrorLabelControl;
    public Easing AnimationEasing = Easing.Linear;
    public const double ScaleFactor = 0.75;
    /// <summary>
    /// Length in milliseconds of the placeholder animation that AnimateLabel commits.
    /// </summary>
    public const uint AnimationDuration = 200;
    protected Label PlaceholderLabelControl;

    /// <summary>
    /// Each concrete control supplies its own command for moving focus to it.
    /// </summary>
    public abstract Command SetFocusCommand { get; }

    /// <summary>
    /// Does nothing here; overrides add their own layout work.
    /// </summary>
    protected virtual void CalculateLayout()
    {
    }

    /// <summary>
    /// The handler that shows the bound validatable in this control; it is taken off an object
    /// that is replaced, so only the bound one updates the control.
    /// </summary>
    protected System.ComponentModel.PropertyChangedEventHandler ValidatableChanged;

    protected void StopFollowing(object replaced)
    {
        // Only IValidity objects are ever subscribed by Follow, so anything else, including null,
        // is ignored.
        if (replaced is IValidity validatable)
            validatable.PropertyChanged -= ValidatableChanged;
    }

    /// <summary>
    /// Shows the validatable's value, first error and validity, now and whenever they change.
    /// </summary>
    protected void Follow(IValidity validatable, Action showValue)
    {
        // Current values are pushed before subscribing, so the control is correct even if the
        // validatable never changes again.
        showValue();
        Error = validatable.FirstError;
        IsValid = validatable.IsValid;
        // The handler is kept in ValidatableChanged so StopFollowing can remove the same delegate;
        // the field holds only the latest one, so StopFollowing on the old object must come before
        // Follow on a new one.
        validatable.PropertyChanged += ValidatableChanged = (sender, args) =>
        {
            // Property names other than these three are ignored.
            if (args.PropertyName == "Value")
                showValue();
            else if (args.PropertyName == nameof(IValidity.FirstError))
                Error = validatable.FirstError;
            else if (args.PropertyName == nameof(IValidity.IsValid))
                IsValid = validatable.IsValid;
        };
    }

    protected EditControlBase()
    {
        // Until a subclass or binding replaces it, executing FocusCommand throws.
        FocusCommand = new Command(() => throw new Exception("Developer needs to override this"));
    }

    public int Indent
    {
        get => (int)GetValue(IndentProperty);
        set
        {
            // An equal value returns early, so no PropertyChanged is raised; the setters below
            // follow the same pattern.
            if (Indent == value)
            {
                return;
            }

            SetValue(IndentProperty, value);
            OnPropertyChanged();
        }
    }

    public bool IsValid
    {
        get => (bool)GetValue(IsValidProperty);
        set
        {
            if (IsValid == value)
            {
                return;
            }

            SetValue(IsValidProperty, value);
            OnPropertyChanged();
        }
    }

    public bool IsRequired
    {
        get => (bool)GetValue(IsRequiredProperty);
        set
        {
            if (IsRequired == value)
            {
                return;
            }

            SetValue(IsRequiredProperty, value);
            OnPropertyChanged();
        }
    }

    public Color DefaultColor
    {
        get => (Color)GetValue(DefaultColorProperty);
        set
        {
            // The static two-argument Equals also copes with null on either side before comparing
            // the colors.
            if (Equals(DefaultColor, value))
            {
                return;
            }

            SetValue(DefaultColorProperty, value);
            OnPropertyChanged();
        }
    }

    public Color InvalidColor
    {
        get => (Color)GetValue(InvalidColorProperty);
        set
        {
            if (Equals(InvalidColor, value))
            {
                return;
            }

            SetValue(InvalidColorProperty, value);
            OnPropertyChanged();
        }
    }

    public Color AccentColor
    {
        get => (Color)GetValue(AccentColorProperty);
        set
        {
            if (Equals(AccentColor, value))
            {
                return;
            }

            SetValue(AccentColorProperty, value);
            OnPropertyChanged();
        }
    }

    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set
        {
            // Ordinal comparison treats two nulls as equal, so setting a null placeholder to null
            // again does nothing.
            if (string.Equals(Placeholder, value, StringComparison.Ordinal))
            {
                return;
            }

            SetValue(PlaceholderProperty, value);
            OnPropertyChanged();
        }
    }

    public Color PlaceholderColor
    {
        get => (Color)GetValue(PlaceholderColorProperty);
        set
        {
            if (Equals(PlaceholderColor, value))
            {
                return;
            }

            SetValue(PlaceholderColorProperty, value);
            OnPropertyChanged();
        }
    }

    public string Error
    {
        get => (string)GetValue(ErrorProperty);
        set
        {
            if (string.Equals(Error, value, StringComparison.Ordinal))
            {
                return;
            }

            SetValue(ErrorProperty, value);
            OnPropertyChanged();
        }
    }

    protected void UpdateValidation()
    {
        // Border color follows IsValid: DefaultColor when valid, InvalidColor otherwise.
        if (BottomBorderControl != null)
        {
            if (IsValid)
            {
                BottomBorderControl.BackgroundColor = DefaultColor;
            }
            else
            {
                BottomBorderControl.BackgroundColor = InvalidColor;
            }
        }

        // Without an error label there is nothing left to update.
        if (ErrorLabelControl == null)
        {
            return;
        }

        ErrorLabelControl.Text = Error;
        // The text is refreshed on each call, but the label is visible only while IsValid is
        // false.
        ErrorLabelControl.IsVisible = !IsValid;
    }

    /// <summary>
    /// Rebuilds the label text on every call. PlaceholderLabelControl must be assigned before
    /// Placeholder, IsRequired, InvalidColor or PlaceholderColor change, because their change
    /// callbacks land here.
    /// </summary>
    protected virtual void UpdatePlaceholder()
    {
        var formattedString = new FormattedString();
        // The span takes PlaceholderLabelControl's current TextColor, so the placeholder keeps
        // whatever color the label already has.
        formattedString.Spans.Add(new Span { Text = Placeholder, TextColor = PlaceholderLabelControl.TextColor });
        // The asterisk goes in a separate span so it can be colored with InvalidColor apart from
        // the placeholder text.
        if (IsRequired)
        {
            formattedString.Spans.Add(new Span { Text = " *", TextColor = InvalidColor });
        }

        // Assigning a new FormattedString replaces the earlier spans rather than adding to them.
        PlaceholderLabelControl.FormattedText = formattedString;
    }

    protected ScrollView ScrollView
    {
        get
        {
            Element tParent;
            // Walks up from the direct parent; the loop stops at the first ScrollView ancestor or
            // ends with null past the root.
            for (tParent = Parent; tParent != null; tParent = tParent.Parent)
            {
                if (tParent is ScrollView)
                {
                    break;
                }
            }

            // Null when no ancestor is a ScrollView.
            return tParent as ScrollView;
        }
    }

    public Command CompletedCommand
    {
        get => (Command)GetValue(CompletedCommandProperty);
        set
        {
            if (Equals(CompletedCommand, value))
            {
                return;
            }

            SetValue(CompletedCommandProperty, value);
            OnPropertyChanged();
        }
    }

    public Command FocusCommand
    {
        get => (Command)GetValue(FocusCommandProperty);
        set
        {
            if (Equals(FocusCommand, value))
            {
                return;
            }

            SetValue(FocusCommandProperty, value);
            OnPropertyChanged();
        }
    }

    public Command UnFocusCommand
    {
        get => (Command)GetValue(UnFocusCommandProperty);
        set
        {
            if (Equals(UnFocusCommand, value))
            {
                return;
            }

            SetValue(UnFocusCommandProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Scales and translates the placeholder to newSize and finishPoint. finishPoint is an
    /// absolute translation, not an offset.
    /// </summary>
    protected static void AnimateLabel(View placeholder, double newSize, Point finishPoint, bool isExit)
    {
        // With animations disabled the end state is applied at once and no animation is committed.
        if (((App)Application.Current).IsAnimationDisabled)
        {
            placeholder.Scale = newSize;
            placeholder.TranslationX = finishPoint.X;
            placeholder.TranslationY = finishPoint.Y;
            return;
        }

        var parent = new Animation();
        // Scale runs linearly and X eases out with SinOut, while Y and opacity pass no easing.
        var scale = new Animation(d => { placeholder.Scale = d; }, placeholder.Scale, newSize, Easing.Linear);
        var translationY = new Animation(d => { placeholder.TranslationY = d; }, placeholder.TranslationY,
            finishPoint.Y);
        var translateX = new Animation(d => { placeholder.TranslationX = d; }, placeholder.TranslationX,
            finishPoint.X, Easing.SinOut);
        // On exit opacity rises from 0.5 to 1, on entry it falls from 1 to 0.5; both start from
        // fixed values, not the view's current Opacity.
        var bgOpacity = new Animation(d => { placeholder.Opacity = d; }, isExit ? 0.5 : 1, isExit ? 1 : 0.5);
        // Exit scales during the first 70 percent of the run (0 to 140 ms of 200), entry during
        // the last 70 percent (60 to 200 ms), while translation and opacity span the whole run.
        if (isExit)
        {
            parent.Add(0, 0.7, scale);
        }
        else
        {
            parent.Add(0.3, 1, scale);
        }

        parent.Add(0, 1, translateX);
        parent.Add(0, 1, translationY);
        parent.Add(0, 1, bgOpacity);
        // Runs with a 16 ms frame rate for AnimationDuration ms under the name MoveLabel, owned by
        // the placeholder view.
        parent.Commit(placeholder, "MoveLabel", 16, AnimationDuration);
    }
}
