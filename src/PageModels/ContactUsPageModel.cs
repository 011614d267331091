/*
 * Builds a contact menu in the constructor. Picking an item runs that item's command and then
 * clears the selection. Items either open fixed addresses, show an action sheet of emergency
 * contacts loaded from a file, or create a question form and push it in its own navigation. Data
 * that a pushed page returns is forwarded to the form created most recently.
 */
using FreshMvvm.Maui;
using PublicHousingApp.ApplicationForms;
using PublicHousingApp.Classes;
using PublicHousingApp.Services;
using PublicHousingApp.Utilities;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using Controls.UserDialogs.Maui;
using System;

namespace PublicHousingApp.PageModels
{
    public class ContactUsPageModel : BasePageModel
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

        public ContactUsPageModel(IFileService fileService, IUserDialogs dialogs, IAnalyticsService analytics, IWebService webService) : base (analytics)
        {
            _fileService = fileService;
            _dialogs = dialogs;
            _webService = webService;

            // Selection works as a trigger: the item's command runs, then the selection is cleared
            // so the same item can be picked again.
            PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName != "SelectedMenuListItem")
                    return;

                if (SelectedMenuListItem == null)
                    return;

                SelectedMenuListItem.Command.Execute(null);
                // Raises PropertyChanged once more, but the null check above ends that second
                // call.
                SelectedMenuListItem = null;
            };

            LoadData();
        }

        private string title = "Contacts";

        public override string PageTitle
        {
            get => title;
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                    return;

                title = value;
                RaisePropertyChanged(nameof(PageTitle));
            }
        }

        /// <summary>
        /// The question form last created, kept so ReverseInit can reach its model.
        /// </summary>
        ApplicationForm _currentForm;

        public void LoadData()
        {
            // Reads Application.Current.Resources, so it must run once the application and its
            // "RedColor" resource exist.
            Items = new MenuListItem[] {
                new MenuListItem("\uf095", (Color)Application.Current.Resources["RedColor"], "Emergency contacts", new Command(async () =>
                {
                    var contacts = await _fileService.LoadEmergencyContactsFile();

                    var actionSheetConfig = new ActionSheetConfig()
                    {
                        Message = "If you are in immediate danger call 000 now!",
                        Title = "Emergency contacts"
                    };

                    foreach (EmergencyContact item in contacts)
                    {
                        // A "phone" type gets a "tel:" prefix. The other check is a substring test
                        // on the text "www,web", so types such as "www" or "web" have backslashes
                        // turned into slashes. Every other value is used as-is.
                        var url = (item.Type == "phone" ? "tel:" : "") + (("www,web").Contains(item.Type) ? item.Value.Replace (@"\", "/") : item.Value );
                        // The address is captured separately for each contact, so each option
                        // opens its own link.
                        actionSheetConfig.Add(item.Text, async () => { await Launcher.OpenAsync(new Uri (url)); });
                    }

                    actionSheetConfig.UseBottomSheet = false;
                    // The cancel option does nothing and only closes the sheet.
                    actionSheetConfig.Destructive = new ActionSheetOption("Cancel", () => { });
                    actionSheetConfig.Icon = "icon.png";

                    _dialogs.ActionSheet(actionSheetConfig);
                })),
                new MenuListItem("\uf075", "Contact us", new Command(async () =>
                {
                    await Launcher.OpenAsync(new Uri(UrlConfiguration.ContactUsUrl, UriKind.Absolute));
                })),
                new MenuListItem("\uf27a", "Feedback", new Command(async () =>
                {
                    await Launcher.OpenAsync(new Uri(UrlConfiguration.FeedbackUrl, UriKind.Absolute));
                })),
                new MenuListItem("\uf086", "Compliments and complaints", new Command(async () =>
                {
                    await Launcher.OpenAsync(new Uri(UrlConfiguration.ComplaintsUrl, UriKind.Absolute));
                })),
                new MenuListItem("\uf059", "Ask us a question", new Command(async () =>
                {
                    // The static Suburbs list and this page model's navigation methods go into the
                    // new form.
                    _currentForm = await AskAQuestionApplicationForm.Create(Analytics, _fileService, _dialogs, _webService, Suburbs, CoreMethods);
                    await CoreMethods.PushPageModelWithNewNavigation<ApplicationFormPageModel>(_currentForm);
                }))
            };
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
