namespace PublicHousingApp.Host;

/// <summary>
/// Prints what the window shows whenever it changes: the page, or the tabs and the selected one.
/// </summary>
static class Screen
{
    static Window _window;

    public static void Watch(Window window)
    {
        _window = window;
        window.PropertyChanged += (sender, args) =>
        {
            if (args.PropertyName == nameof(Window.Page))
                Show(window);
        };
        window.ModalPushed += (sender, args) => Show(window);
        window.ModalPopped += (sender, args) => Show(window);
        Show(window);
    }

    static void Show(Window window)
    {
        var page = window.Navigation.ModalStack.LastOrDefault() ?? window.Page;
        Follow(page);
        Console.WriteLine($"[Screen] {Describe(page)}");
    }

    /// <summary>
    /// Handlers are static methods, so taking one off before adding it again keeps one per page.
    /// </summary>
    static void Follow(Page page)
    {
        if (page is TabbedPage tabs)
        {
            tabs.CurrentPageChanged -= OnTabChanged;
            tabs.CurrentPageChanged += OnTabChanged;
            foreach (var child in tabs.Children)
                Follow(child);
        }
        else if (page is NavigationPage navigation)
        {
            // Without a platform handler a navigation page raises no Pushed or Popped; its current
            // page changes once for each push or pop.
            navigation.PropertyChanged -= OnNavigated;
            navigation.PropertyChanged += OnNavigated;
        }
    }

    static void OnTabChanged(object sender, EventArgs e) => Show(_window);

    static void OnNavigated(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(NavigationPage.CurrentPage))
            Show(_window);
    }

    static string Describe(Page page) => page switch
    {
        TabbedPage tabs => $"tabs {string.Join(" | ", tabs.Children.Select(c => c.Title))}; {tabs.CurrentPage?.Title} selected: {Describe(tabs.CurrentPage)}",
        NavigationPage navigation => Describe(navigation.CurrentPage),
        null => "nothing",
        _ => string.IsNullOrEmpty(page.Title) ? page.GetType().Name : $"{page.GetType().Name} \"{page.Title}\"",
    };
}
