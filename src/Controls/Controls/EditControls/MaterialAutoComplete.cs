/*
 * Turns the material text entry into an autocomplete box that filters typed text against a
 * suggestion pool and shows the matches in a repeater held in a scroll view inside the control's
 * grid. Each time the entry gains focus, ItemsSourceDelegate refreshes ItemsSource, which is
 * copied into OriginSuggestions as the pool to filter. Typing clears IsSelected and feeds
 * SearchText, whose change handler does the filtering. Tapping a suggestion writes its text and
 * sets IsSelected, and that change pushes the text into ValidatableObject. Leaving the entry
 * without a selection empties it.
 */
using System.Collections;
using System.Reflection;
using System.Windows.Input;

namespace PublicHousingApp.Controls.Controls.EditControls;

public class MaterialAutoComplete : MaterialEntry
{
	public MaterialAutoComplete()
	{
		// Setting Text first raises TextChanged, which clears IsSelected and may refill the list.
		// Clearing ItemsSource and setting IsSelected afterwards undoes that, and the IsSelected
		// change then copies the text to ValidatableObject.
		SuggestionsListView = new RepeaterView()
        {
            Command = new Command<object>(item =>
            {
                // With DisplayPropertyName set, the tapped item's property of that name is read by
                // reflection; otherwise ToString is used. A null item gives null text.
                TextEntryField.Text = string.IsNullOrEmpty(DisplayPropertyName) ? item?.ToString() : item?.GetType().GetRuntimeProperty(DisplayPropertyName)?.GetValue(item)?.ToString();
                SuggestionsListView.ItemsSource = null;
                IsSelected = true;
            })
        };
		var scrollView = new ScrollView
		{
			Content = SuggestionsListView
		};

		GridControl.RowDefinitions.Add(new RowDefinition
        {
            Height = GridLength.Auto
        });
		GridExtensions.Add(GridControl, scrollView, 0, 5); 
	    FocusCommand = new Command(() =>
        {
            TextEntryField.Focus();
        });
        UnFocusCommand = new Command(() =>
        {
            TextEntryField.Unfocus();
        });
        // Each focus pulls a fresh list from ItemsSourceDelegate, which reaches OriginSuggestions
        // through OnSuggestionsChanged. Without a delegate the last ItemsSource stays in use.
        TextEntryField.Focused += (sender, args) =>
        {
            if (ItemsSourceDelegate != null)
            {
                ItemsSource = ItemsSourceDelegate.Invoke();
            }
        };
        this.PropertyChanged += (sender, args) =>
        {
            // Runs on every IsSelected change, true or false, so ValidatableObject.Value follows
            // typed text as well as chosen suggestions.
            if (args.PropertyName == nameof(IsSelected))
            {
                if (ValidatableObject != null)
                {
                    ValidatableObject.Value = TextEntryField.Text;
                }
            }
            
            if (args.PropertyName == nameof(ValidatableObject))
            {
                // A null, blank or whitespace value is not copied, and the entry keeps its current
                // text.
                if (!string.IsNullOrWhiteSpace(ValidatableObject?.Value))
                {
                    // The flag makes SearchEntry_TextChanged ignore the Text change below, so it
                    // neither clears IsSelected nor starts filtering. The finally block resets the
                    // flag even if a handler throws.
                    _isSettingValidatable = true;
                    try
                    {
                        TextEntryField.Text = ValidatableObject.Value;
                        IsSelected = true;
                    }
                    finally
                    {
                        _isSettingValidatable = false;
                    }
                }
            }
        };
        TextEntryField.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeSentence);
        TextEntryField.TextChanged += SearchEntry_TextChanged;
        TextEntryField.Unfocused += SearchEntry_Unfocused;
        // Only WinUI gets a transparent list background; every other platform gets white.
        SuggestionsListView.BackgroundColor = DeviceInfo.Current.Platform == DevicePlatform.WinUI ? Colors.Transparent : Colors.White;
        SuggestionsListView.Unfocused += SearchEntry_Unfocused;
        SuggestionsListView.VerticalOptions = LayoutOptions.Start;
        SuggestionsListView.Spacing = 1;
    }

    
    /// <summary>
    /// Each new value is copied into OriginSuggestions by OnSuggestionsChanged. The visible list is
    /// set separately by filtering.
    /// </summary>
    public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(MaterialAutoComplete), null,
            BindingMode.OneWay, null, OnSuggestionsChanged);

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set
        {
            if (Equals(ItemsSource, value)) return;
            SetValue(ItemsSourceProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty ItemsSourceDelegateProperty =
        BindableProperty.Create(nameof(ItemsSourceDelegate), typeof(Func<IEnumerable>), typeof(MaterialAutoComplete), null,
            BindingMode.OneWay, null);

    public Func<IEnumerable> ItemsSourceDelegate
    {
        get => (Func<IEnumerable>)GetValue(ItemsSourceDelegateProperty);
        set
        {
            if (Equals(ItemsSourceDelegate, value)) return;
            SetValue(ItemsSourceDelegateProperty, value);
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Two-way, so a bound view model sees typed text; OnSearchTextChanged does the filtering.
    /// </summary>
    public static readonly BindableProperty SearchTextProperty =
        BindableProperty.Create(nameof(SearchText), typeof(string), typeof(MaterialAutoComplete), null,
            BindingMode.TwoWay, null, OnSearchTextChanged);

    public string SearchText
    {
        get => (string)GetValue(SearchTextProperty);
        set
        {
            if (string.Equals(SearchText, value, StringComparison.Ordinal)) return;
            SetValue(SearchTextProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty MaximumVisibleSuggestionItemsProperty =
        BindableProperty.Create(nameof(MaximumVisibleSuggestionItems), typeof(int), typeof(MaterialAutoComplete), 4);

    public int MaximumVisibleSuggestionItems
    {
        get => (int)GetValue(MaximumVisibleSuggestionItemsProperty);
        set
        {
            if (MaximumVisibleSuggestionItems == value) return;
            SetValue(MaximumVisibleSuggestionItemsProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty SuggestionItemTemplateProperty =
        BindableProperty.Create(nameof(SuggestionItemTemplate), typeof(DataTemplate), typeof(MaterialAutoComplete), null,
            BindingMode.OneWay, null, OnSuggestionItemTemplateChanged);

    public DataTemplate SuggestionItemTemplate
    {
        get => (DataTemplate)GetValue(SuggestionItemTemplateProperty);
        set
        {
            if (Equals(SuggestionItemTemplate, value)) return;
            SetValue(SuggestionItemTemplateProperty, value);
            OnPropertyChanged();
        }
    }

    public static readonly BindableProperty DisplayPropertyNameProperty =
        BindableProperty.Create(nameof(DisplayPropertyName), typeof(string), typeof(MaterialAutoComplete), default(string));

    public string DisplayPropertyName
    {
        get => (string)GetValue(DisplayPropertyNameProperty);
        set
        {
            if (string.Equals(DisplayPropertyName, value, StringComparison.Ordinal)) return;
            SetValue(DisplayPropertyNameProperty, value);
            OnPropertyChanged();
        }
    }

    private RepeaterView _suggestionsListView;
    public RepeaterView SuggestionsListView
    {
        get => _suggestionsListView;
        private set
        {
            if (Equals(_suggestionsListView, value)) return;
            _suggestionsListView = value;
            OnPropertyChanged();
        }
    }
    
    

    /// <summary>
    /// The full pool that FilterSuggestions searches. It is set only by OnSuggestionsChanged.
    /// </summary>
    private IEnumerable _originSuggestions;

    public IEnumerable OriginSuggestions
    {
        get => _originSuggestions;
        private set
        {
            if (Equals(_originSuggestions, value)) return;
            _originSuggestions = value;
            OnPropertyChanged();
        }
    }
    
    /// <summary>
    /// True once the text comes from a chosen suggestion or from ValidatableObject; any user edit
    /// resets it.
    /// </summary>
    private bool _isSelected;
    private bool _isSettingValidatable;

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if(_isSelected == value)
                return;
            _isSelected = value;
            OnPropertyChanged();
        }
    }

    private static void OnSuggestionsChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var autoComplete = bindable as MaterialAutoComplete;
        var suggestions = (IEnumerable)newValue;
        autoComplete.OriginSuggestions = suggestions;
    }

    private static void OnSearchTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var autoComplete = bindable as MaterialAutoComplete;
        if (autoComplete == null) return;
        // If the IsSelected property is true, it means the user has chosen the value from dropdown. So we do not need to refresh the dropdown.
        if (autoComplete?.IsSelected ?? true) return;
        // An empty search, as when SearchEntry_Unfocused clears the text, leaves the list as it
        // is. A null value falls through with results null and clears the list.
        if (autoComplete.SearchText == "") return;

        IList results = null;
        if (newValue != null)
        {
            results = autoComplete.FilterSuggestions(autoComplete.OriginSuggestions, autoComplete.SearchText);
            // Update the input text.
            if (autoComplete.TextEntryField.Text != autoComplete.SearchText)
                autoComplete.TextEntryField.Text = autoComplete.SearchText;
        }

        autoComplete.SuggestionsListView.ItemsSource = results;
    }
    /// <summary>
    /// Walks up the parent chain to the nearest ScrollView ancestor and returns null when there is
    /// none.
    /// </summary>
    private ScrollView GetScrollView()
    {
        Element parent = this.Parent;
        while (parent != null && !(parent is ScrollView))
        {
            parent = parent.Parent;
        }
        return parent as ScrollView; 
    }	

    /// <summary>
    /// Keeps the repeater's template in step with SuggestionItemTemplate, and does nothing if the
    /// list has not been created.
    /// </summary>
    private static void OnSuggestionItemTemplateChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var autoComplete = bindable as MaterialAutoComplete;
        if (autoComplete != null && autoComplete.SuggestionsListView != null)
        {
            autoComplete.SuggestionsListView.ItemTemplate = autoComplete.SuggestionItemTemplate;
        }
    }

    /// <summary>
    /// Returns null for an empty keyword or a null pool, which clears the list when assigned to it.
    /// </summary>
    public IList FilterSuggestions(IEnumerable suggestions, string keyword)
    {
        if (String.IsNullOrEmpty(keyword) || suggestions == null)
        {
            return null;
        }

        // The keyword is lower-cased and split on spaces with empty parts dropped, so " Main  St "
        // gives "main" and "st". An all-space keyword gives no words, so every item passes.
        var keyWords = keyword.ToLower().Split(new [] {" "}, StringSplitOptions.RemoveEmptyEntries);
        var results = suggestions.Cast<object>();
        foreach (var item in keyWords)
        {
            // Each space-separated word must appear, case-insensitively, in the item text; "main
            // st" matches "Main Street" but not "Main Road". With DisplayPropertyName set, an item
            // with no value for that property matches nothing.
            results = string.IsNullOrEmpty(DisplayPropertyName) ?
                results.Where(x => x.ToString().ToLower().Contains(item)).ToList() :
                results.Where(x => x.GetType().GetRuntimeProperty(DisplayPropertyName).GetValue(x)?.ToString().ToLower().Contains(item) == true).ToList();
        }
        // At most the first 10 matches are returned, in pool order.
        return results.Take(10).ToList();
    }
    
    

    private void SearchEntry_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (_isSettingValidatable)
            return;
        // Any user edit cancels an earlier selection, so OnSearchTextChanged filters again.
        IsSelected = false;
        // See comment in OnSearchTextChanged
        SearchText = e.NewTextValue;
    }

    private async void SearchEntry_Unfocused(object sender, FocusEventArgs e)
    {
        // The short delay lets focus move onto the suggestion list first. If it has, a tap is
        // under way and nothing is cleared.
        await Task.Delay(10);
        if(SuggestionsListView.IsFocused)
            return;
        // If none of the suggestions in the list was chosen, clean up the input text.
        if (!IsSelected) TextEntryField.Text = "";

        // Clearing the text above sets SearchText to an empty string, which OnSearchTextChanged
        // ignores, so the list is emptied here. CalculateLayout then returns the control to its
        // unfocused height.
        SuggestionsListView.ItemsSource = null;
        CalculateLayout();
    }
    protected override void CalculateLayout()
    {
        // Nothing changes, not even the base layout, while the placeholder label's X bound is
        // negative.
        if(PlaceholderLabelControl.Bounds.X < 0)
            return;
        TextEntryField.BackgroundColor = Colors.Transparent;
        // The height is 150 while the entry is focused and holds text, leaving room for
        // suggestions, and 55 otherwise. The base layout runs after the height is set.
        if (TextEntryField.IsFocused && !string.IsNullOrEmpty(TextEntryField.Text))
        {
            HeightRequest = 150;
        }
        else
        {
            HeightRequest = 55;
        }
        base.CalculateLayout();
    }
}
