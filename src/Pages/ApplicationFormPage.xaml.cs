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
        if (args.PropertyName != nameof(ApplicationFormPageModel.Form) && args.PropertyName != nameof(ApplicationFormPageModel.SelectedPageIndex))
            return;

        var pages = model.Form?.Pages;
        BindableLayout.SetItemsSource(EntriesLayout, pages != null && model.SelectedPageIndex < pages.Count ? pages[model.SelectedPageIndex].Entries : null);
    }
}
