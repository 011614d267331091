/*
 * Shows the details of one rental payment next to the collection it came from. It also offers
 * commands that open related web pages and one that closes the page. Init expects a pair of the
 * collection and the chosen payment. Any other initData leaves an empty collection and no selected
 * item.
 */
using System.Collections.ObjectModel;
using FreshMvvm.Maui;
using PublicHousingApp.Models;
using PublicHousingApp.Services;
using Controls.UserDialogs.Maui;
using System;

namespace PublicHousingApp.PageModels
{
    public class BalanceDetailsPageModel : BasePageModel
    {
        readonly IWebService _webService;
        readonly IFileService _fileService;
        readonly IUserDialogs _dialogs;

        public BalanceDetailsPageModel(IAnalyticsService analytics, IWebService webService, IFileService fileService, IUserDialogs dialogs) : base (analytics)
        {
            _webService = webService;
            _fileService = fileService;
            _dialogs = dialogs;
        }

        /// <summary>
        /// Default title until something sets PageTitle.
        /// </summary>
        string _pageTitle = "Details";

        public override string PageTitle
        {
            get => _pageTitle;
            set
            {
                if (string.Equals(_pageTitle, value, StringComparison.Ordinal))
                    return;

                _pageTitle = value;
                RaisePropertyChanged(nameof(PageTitle));
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // Item1 is the full payment list and Item2 is the payment being shown. A null or
            // differently shaped initData gives null here, and nothing is assigned.
            var balancePair = initData as Tuple<ObservableCollection<RentalPayment>, RentalPayment>;

            if (balancePair != null)
            {
                RentalItems = balancePair.Item1;
                RentalItem = balancePair.Item2;
            }
        }

        /// <summary>
        /// Each command opens a fixed absolute address through the platform launcher, outside the
        /// app.
        /// </summary>
        public Command ShowHowToPayCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await Launcher.OpenAsync(new Uri ("https://www.housing.example/housing/public-community-housing/how-to-pay-rent/", UriKind.Absolute));
                });
            }
        }

        public Command ShowHousingServiceCenterCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await Launcher.OpenAsync(new Uri ("https://www.housing.example/housing/public-community-housing/housing-service-centre/", UriKind.Absolute));
                });
            }
        }

        public Command ShowMaintenanceDebtsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await Launcher.OpenAsync(new Uri ("https://www.housing.example/housing/public-community-housing/public-housing-tenants/ending-your-tenancy/maintenance-debts/", UriKind.Absolute));
                });
            }
        }

        /// <summary>
        /// The payment being shown, set from Item2 in Init.
        /// </summary>
        RentalPayment rentalItem;
        public RentalPayment RentalItem
        {
            get => rentalItem;
            set
            {
                if (Equals(rentalItem, value))
                    return;

                rentalItem = value;
                RaisePropertyChanged(nameof(RentalItem));
            }
        }

        /// <summary>
        /// Starts as an empty collection, so bindings have a list before Init runs.
        /// </summary>
        ObservableCollection<RentalPayment> rentalItems = new ObservableCollection<RentalPayment>();
        public ObservableCollection<RentalPayment> RentalItems
        {
            get => rentalItems;
            set
            {
                if (Equals(rentalItems, value))
                    return;

                rentalItems = value;
                RaisePropertyChanged(nameof(RentalItems));
            }
        }

        /// <summary>
        /// Pops with true as the returned data; the previous page model receives it in its
        /// ReverseInit.
        /// </summary>
        public Command CloseCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await CoreMethods.PopPageModel(true, animate: true);
                });
            }
        }
    }
}
