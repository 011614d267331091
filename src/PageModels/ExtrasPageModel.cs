using FreshMvvm.Maui;
using PublicHousingApp.ApplicationForms;
using PublicHousingApp.Classes;
using PublicHousingApp.Extensions;
using PublicHousingApp.Services;
using PublicHousingApp.Utilities;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using Controls.UserDialogs.Maui;
using System.Threading.Tasks;

namespace PublicHousingApp.PageModels
{
    public class ExtrasPageModel : BasePageModel
    {
        private MenuListItem[] items;
        public MenuListItem[] Items
        {
            get => this.items;
            set
            {
                if (Equals(this.items, value))
                    return;

                this.items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        MenuListItem selectedMenuListItem;
        public MenuListItem SelectedMenuListItem
        {
            get => selectedMenuListItem;
            set
            {
                if (Equals(selectedMenuListItem, value))
                    return;

                selectedMenuListItem = value;
                RaisePropertyChanged(nameof(SelectedMenuListItem));
            }
        }

        readonly IFileService _fileService;
        readonly IUserDialogs _dialogs;
        readonly IWebService _webService;

        public ExtrasPageModel(IFileService fileService, IUserDialogs dialogs, IAnalyticsService analytics, IWebService webService) : base (analytics)
        {
            _fileService = fileService;
            _dialogs = dialogs;
            _webService = webService;

            // Selection works as a trigger: the item's command runs, then the selection is
            // cleared, so the same entry can be chosen again.
            PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName != "SelectedMenuListItem")
                    return;

                if (SelectedMenuListItem == null)
                    return;

                SelectedMenuListItem.Command.Execute(null);
                SelectedMenuListItem = null;
            };

            // LoadData is started without being awaited; it fills Items synchronously and returns
            // an already completed task.
            LoadData().RunForget();
        }

        private string title = "Extras";

        public override string PageTitle
        {
            get => title;
            set
            {
                if (string.Equals(title, value, System.StringComparison.Ordinal))
                    return;

                title = value;
                RaisePropertyChanged(nameof(PageTitle));
            }
        }

        /// <summary>
        /// The settings form last created, kept so ReverseInit can pass returned data to its model.
        /// </summary>
        ApplicationForm _currentForm;


        public Task LoadData()
        {
            // Commands read _currentForm and CoreMethods only when tapped, not while the menu is
            // built.
            Items = new MenuListItem[] {
                new MenuListItem("\uf013", "Settings", new Command(async () =>
                {
                    // A new settings form is created on every tap, replacing the previous one.
                    _currentForm = await SettingsApplicationForm.Create(Analytics, _fileService);
                    await CoreMethods.PushPageModelWithNewNavigation<ApplicationFormPageModel>(_currentForm, true);
                })),
                new MenuListItem("\uf21b", "Privacy", new Command(async () =>
                {
                    // Each link item passes its own key to GetHousingSelfServiceGoUrl and opens
                    // the result with the platform launcher.
                    await Launcher.OpenAsync(new System.Uri(UrlConfiguration.GetHousingSelfServiceGoUrl("privacy"), System.UriKind.Absolute));
                })),
                new MenuListItem("\uf15b", "Disclaimer", new Command(async () =>
                {
                    await Launcher.OpenAsync(new System.Uri(UrlConfiguration.GetHousingSelfServiceGoUrl("disclaimer"), System.UriKind.Absolute));
                })), 
                new MenuListItem("\uf1f9", "Copyright", new Command(async () =>
                {
                    await Launcher.OpenAsync(new System.Uri(UrlConfiguration.GetHousingSelfServiceGoUrl("copyright"), System.UriKind.Absolute));
                }))
            };

            return Task.CompletedTask;
        }

        /// <summary>
        /// Data returned by a popped page goes to the current form's model. Before any form exists,
        /// nothing happens.
        /// </summary>
        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            _currentForm?.Model?.HandleReverseInit(returnedData);
        }
    }
}
