using System.ComponentModel;
using PublicHousingApp.PageModels;

namespace PublicHousingApp.Pages;

/// <summary>
/// Shows a form: its progress bar, the entries of its selected page and the Previous, Next,
/// Submit and Close buttons.
/// </summary>
public partial class ApplicationFormPage : ContentPage
{
    public ApplicationFormPage()
    {
        InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        if (BindingContext is ApplicationFormPageModel model)
        {
            model.PropertyChanged += ShowSelectedPage;
            ShowSelectedPage(model, new PropertyChangedEventArgs(nameof(ApplicationFormPageModel.Form)));
        }
    }

    void ShowSelectedPage(object sender, PropertyChangedEventArgs args)
    {
        var model = (ApplicationFormPageModel)sender;
        if (args.PropertyName == nameof(ApplicationFormPageModel.Form))
        {
            // One stack of entries a form page, kept while the form shows, so the entries keep
            // their values when the user moves between pages.
            PagesLayout.Children.Clear();
            foreach (var page in model.Form?.Pages ?? new())
            {
                var entries = new VerticalStackLayout { Spacing = 5 };
                BindableLayout.SetItemTemplateSelector(entries, (DataTemplateSelector)Resources["EntryTemplateSelector"]);
                BindableLayout.SetItemsSource(entries, page.Entries);
                PagesLayout.Children.Add(entries);
            }
        }
        else if (args.PropertyName != nameof(ApplicationFormPageModel.SelectedPageIndex))
        {
            return;
        }

        for (var i = 0; i < PagesLayout.Children.Count; i++)
            ((VisualElement)PagesLayout.Children[i]).IsVisible = i == model.SelectedPageIndex;
    }
}
