namespace PublicHousingApp.Host;

/// <summary>
/// Prints what the window shows whenever it changes: the page, or the tabs and the selected one.
/// </summary>
static class Screen
{
    public static void Watch(Window window)
    {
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
        Follow(page, window);
        Console.WriteLine($"[Screen] {Describe(page)}");
    }

    static void Follow(Page page, Window window)
    {
        if (page is TabbedPage tabs)
        {
            tabs.CurrentPageChanged -= OnTabChanged;
            tabs.CurrentPageChanged += OnTabChanged;
            foreach (var child in tabs.Children)
                Follow(child, window);
        }
        else if (page is NavigationPage navigation)
        {
            navigation.Pushed -= OnNavigated;
            navigation.Pushed += OnNavigated;
            navigation.Popped -= OnNavigated;
            navigation.Popped += OnNavigated;
        }

        void OnTabChanged(object sender, EventArgs e) => Show(window);
        void OnNavigated(object sender, NavigationEventArgs e) => Show(window);
    }

    static string Describe(Page page) => page switch
    {
        TabbedPage tabs => $"tabs {string.Join(" | ", tabs.Children.Select(c => c.Title))}; {tabs.CurrentPage?.Title} selected: {Describe(tabs.CurrentPage)}",
        NavigationPage navigation => Describe(navigation.CurrentPage),
        null => "nothing",
        _ => string.IsNullOrEmpty(page.Title) ? page.GetType().Name : $"{page.GetType().Name} \"{page.Title}\"",
    };
}
