/*
 * Page model for the services menu. LoadData builds six menu items. Four of them create an
 * application form and push ApplicationFormPageModel in a new navigation stack, and the other two
 * open external URLs from UrlConfiguration. The list is bound through Items and
 * SelectedMenuListItem, and a PropertyChanged handler turns a selection into running that item's
 * command. _currentForm and _isOpeningForm block a second form from opening until ViewIsAppearing
 * clears them. Data returned from a pushed page arrives in ReverseInit and is passed to the
 * current form's model.
 */
using System;
using Controls.UserDialogs.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using PublicHousingApp.ApplicationForms;
using PublicHousingApp.Classes;
using PublicHousingApp.Services;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using PublicHousingApp.Utilities;

namespace PublicHousingApp.PageModels
{
    public class PublicHousingPageModel : BasePageModel
    {
        private MenuListItem[] _items;
        private MenuListItem _selectedMenuListItem;

        public MenuListItem[] Items
        {
            get => _items;
            set
            {
                if (Equals(_items, value)) return;

                _items = value;
                RaisePropertyChanged(nameof(Items));
            }
        }

        public MenuListItem SelectedMenuListItem
        {
            get => _selectedMenuListItem;
            set
            {
                if (Equals(_selectedMenuListItem, value)) return;

                _selectedMenuListItem = value;
                RaisePropertyChanged(nameof(SelectedMenuListItem));
            }
        }

        private string _pageTitle = "Services";

        /// <summary>
        /// Page Title
        /// </summary>
        public override string PageTitle
        {
            get => _pageTitle;
            set
            {
                if (string.Equals(_pageTitle, value, System.StringComparison.Ordinal)) return;

                _pageTitle = value;
                RaisePropertyChanged(nameof(PageTitle));
            }
        }

        private readonly IFileService _fileService;
        private readonly IUserDialogs _dialogs;
        private readonly IWebService _webService;
        /// <summary>
        /// The form being shown; also used by ReverseInit to hand back data returned from pushed
        /// pages.
        /// </summary>
        private ApplicationForm _currentForm;
        private bool _isOpeningForm;

        public PublicHousingPageModel(IFileService fileService, IUserDialogs dialogs, IAnalyticsService analytics, IWebService webService) : base(analytics)
        {
            _fileService = fileService;
            _dialogs = dialogs;
            _webService = webService;
            // Running the command and then clearing the selection lets the same item be picked
            // again; clearing raises PropertyChanged a second time, and the null check stops that
            // event.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != nameof(SelectedMenuListItem)) return;

                if (SelectedMenuListItem == null) return;

                SelectedMenuListItem.Command.Execute(null);
                SelectedMenuListItem = null;
            };

            // Called from the constructor, so Items is populated before any binding reads it.
            LoadData();
        }

        public void LoadData()
        {
            Items = new[]
            {
                new MenuListItem(
                  "\uf055",
                  "Add household member",
                  new Command(async () =>
                  {
                      // Ignores repeat taps while a form is already being created or shown, which
                      // would otherwise open two forms; the guard is taken before the form is
                      // created.
                      if (_currentForm != null || _isOpeningForm)
                          return;
                      _isOpeningForm = true;

                      // The form is stored before the push so that ReverseInit can reach its model
                      // while the form page is open.
                      _currentForm = await AddMemberApplicationForm.Create(Analytics, _fileService, _dialogs, _webService, Suburbs, CoreMethods);

                      await CoreMethods.PushPageModelWithNewNavigation<ApplicationFormPageModel>(_currentForm);
                      // Called after the push completes, so the alert is shown over the new form
                      // page.
                      ApplicationFormPageModel.ShowAlert(_currentForm, _dialogs);
                  })),
                new MenuListItem(
                    "\uF056",
                  "Remove household member",
                  new Command(async () =>
                  {
                      // Same guard as the first item; all four form items share one _currentForm
                      // and one _isOpeningForm, so an open form of any kind blocks the others.
                      if (_currentForm != null || _isOpeningForm)
                          return;
                      _isOpeningForm = true;

                      _currentForm = await RemoveMemberApplicationForm.Create(Analytics, _fileService, _dialogs, _webService, Suburbs, CoreMethods);

                      await CoreMethods.PushPageModelWithNewNavigation<ApplicationFormPageModel>(_currentForm);
                      ApplicationFormPageModel.ShowAlert(_currentForm, _dialogs);
                  })),
                new MenuListItem(
                    "\uf044",
                  "Update your contact details",
                  new Command(async () =>
                  {
                      if (_currentForm != null || _isOpeningForm)
                          return;
                      _isOpeningForm = true;

                      // Unlike the other three form factories, this one is called without
                      // CoreMethods.
                      _currentForm = await UpdateDetailsApplicationForm.Create(Analytics, _fileService, _dialogs, _webService, Suburbs);

                      await CoreMethods.PushPageModelWithNewNavigation<ApplicationFormPageModel>(_currentForm);
                      ApplicationFormPageModel.ShowAlert(_currentForm, _dialogs);
                  })),
                new MenuListItem(
                    "\uf0f2",
                    "Tell us if you'll be away",
                    new Command(async () =>
                    {
                        if (_currentForm != null || _isOpeningForm)
                            return;
                        _isOpeningForm = true;

                        _currentForm = await NotifyAwayApplicationForm.Create(Analytics, _fileService, _dialogs, _webService, Suburbs, CoreMethods);

                        await CoreMethods.PushPageModelWithNewNavigation<ApplicationFormPageModel>(_currentForm);
                        ApplicationFormPageModel.ShowAlert(_currentForm, _dialogs);
                    })),
                 new MenuListItem(
                    "\uf0ad",
                    "Request maintenance",
                    new Command(async () =>
                        {
                            // No guard flags here; each tap opens the URL from UrlConfiguration as
                            // an absolute Uri through the system launcher.
                            await Launcher.OpenAsync(new Uri(UrlConfiguration.RequestForMaintenanceUrl, UriKind.Absolute));
                        })),
                 new MenuListItem(
                     "\uf0ae",
                     "Dalrinex housing services finder",
            new Command(async () =>
            {
                await Launcher.OpenAsync(new Uri(UrlConfiguration.HousingServiceFinderUrl, UriKind.Absolute));
            }))
            };
        }

        /// <summary>
        /// Runs when this page shows again, including after a pushed form is closed, so clearing
        /// both fields here is what lets the menu open a form again.
        /// </summary>
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            _currentForm = null;
            _isOpeningForm = false;
        }

        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            // Forwards returned data only while a form is held; with no form, or a form without a
            // model, the data is dropped.
            _currentForm?.Model?.HandleReverseInit(returnedData);
        }
    }
}
