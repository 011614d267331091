/*
 * Home-screen view model that keeps a list of saved rental accounts, tracks which one is selected,
 * and switches between a details view and two barcode views. The constructor starts a background
 * task that does several things in order. On first run it copies an embedded suburb CSV into
 * storage. It then loads suburbs and the saved accounts, and fetches the suburb validation file
 * and emergency contacts. Each step catches and logs its own failure, so one failure does not
 * block the next. Login results returned through ReverseInit add or update an account, and
 * ReverseInit, refresh and logout each write the list back under the key "RentalItems".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Controls.UserDialogs.Maui;
using PublicHousingApp.ApplicationForms;
using PublicHousingApp.Data;
using PublicHousingApp.Extensions;
using PublicHousingApp.Services;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using PublicHousingApp.Shared.Classes.ApplicationForms;
using PublicHousingApp.Shared.PageModels.OnBoarding;
namespace PublicHousingApp.PageModels;

public partial class HomePageModel : BasePageModel
{
    readonly IAnalyticsService analytics;
    private readonly IWebService _webService;
    private readonly IFileService _fileService;
    private readonly IUserDialogs _dialogs;
    private ApplicationForm _currentForm;
    /// <summary>
    /// Static, so it is shared by every instance: the onboarding check in ViewIsAppearing runs at
    /// most once per process, even if the page model is created again.
    /// </summary>
    static bool hasShownOnboarding;

    public override string PageTitle
    {
        get { return title; }
        set
        {
            // An ordinal comparison means that setting the same text again raises no change
            // notification.
            if (string.Equals(title, value, StringComparison.Ordinal))
                return;

            title = value;
            RaisePropertyChanged(nameof(PageTitle));
        }
    }

    private bool _isShowingMaintenanceBarcode = false;
    public bool IsShowingMaintenanceBarcode
    {
        get => _isShowingMaintenanceBarcode;
        set
        {
            if (_isShowingMaintenanceBarcode == value)
                return;

            _isShowingMaintenanceBarcode = value;
            // IsShowingDetails is derived from both barcode flags, so it must be raised here as
            // well, or the details view would not hide when a barcode is shown.
            RaisePropertyChanged(nameof(IsShowingDetails));
            RaisePropertyChanged(nameof(IsShowingMaintenanceBarcode));
        }
    }

    private bool _isShowingRentalBarcode = false;
    public bool IsShowingRentalBarcode
    {
        get => _isShowingRentalBarcode;
        set
        {
            if (_isShowingRentalBarcode == value)
                return;

            _isShowingRentalBarcode = value;
            RaisePropertyChanged(nameof(IsShowingDetails));
            RaisePropertyChanged(nameof(IsShowingRentalBarcode));
        }
    }

    /// <summary>
    /// True only when neither barcode is shown; for example, showing the rental barcode makes this
    /// false until HideRentalBarcodeCommand clears the flag.
    /// </summary>
    public bool IsShowingDetails => (!IsShowingMaintenanceBarcode && !IsShowingRentalBarcode);

    private string title = "Home Page";

    public HomePageModel(IAnalyticsService analytics, IWebService webService, IFileService fileService, IUserDialogs dialogs) : base(analytics)
    {
        this.analytics = analytics;
        _webService = webService;
        _fileService = fileService;
        _dialogs = dialogs;

        // Copied once at construction; later changes to App.IsTestMode are not followed.
        IsTestMode = App.IsTestMode;

        this.PropertyChanged += (sender, args) =>
        {
            // SelectedItem is computed from SelectedIndex, so by the time this runs it already
            // reflects the new index, and App.CurrentDetails follows each selection change.
            if (args.PropertyName == nameof(SelectedIndex))
            {
                App.CurrentDetails = SelectedItem;
            }
        };

        this.RentalItems.CollectionChanged += (sender, args) =>
        {
            // SelectedItem and the barcode are raised as well, because adding or removing an item
            // can change what sits at the current index even when the index itself is unchanged.
            HasBarcodeData = (RentalItems.Any());
            RaisePropertyChanged(nameof(SelectedItem));
            RaisePropertyChanged(nameof(SelectedRentalBarcode));
        };

        // Not awaited: the constructor returns while loading is still in progress, and the steps
        // inside run one after another on a pool thread.
        Task.Run(async () =>
        {
            if (Utilities.Settings.IsFirstTime)
            {
                var assem = typeof(BasePageModel).GetTypeInfo().Assembly;

                var streamSuburb = assem.GetManifestResourceStream(assem.GetName().Name + ".Resources.SuburbPostCodeRoad.csv");
                try
                {
                    await _fileService.SaveSuburbFile(streamSuburb);
                    // Cleared only after the save succeeds, so a failed copy is tried again on the
                    // next launch.
                    Utilities.Settings.IsFirstTime = false;
                }
                catch (Exception ex)
                {
                    analytics.SetException(ex);
                    await _dialogs.AlertAsync(ex.Message);
                }
            }

            try
            {
                // A failure here is logged but not shown to the user, unlike the first-run copy
                // above.
                Suburbs = await _fileService.LoadSuburbFile();
            }
            catch (Exception e)
            {
                analytics.SetException(e);
            }

            try
            {
                var items = await _fileService.LoadItem<RentalPayment[]>("RentalItems");
                if (items != null)
                {
                    // Items are added on the main thread because the collection is bound to the
                    // UI. The CollectionChanged handler fires once for each added item.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        foreach (var d in items)
                        {
                            this.RentalItems.Add(d);
                        }

                        // Null when the saved array is empty. SelectedIndex keeps its default of
                        // 0, so SelectedItem also points at this first item.
                        App.CurrentDetails = items.FirstOrDefault();
                    });
                }
            }
            catch (Exception e)
            {
                Analytics.SetException(e);
            }

            try
            {
                // The result is not used here. Each network call has its own try block, so a
                // failure fetching this file still lets emergency contacts be fetched.
                await _webService.GetSuburbValidationFile();
            }
            catch (Exception e)
            {
                analytics.SetException(e);
            }

            try
            {
                await _webService.GetEmergencyContacts();
            }
            catch (Exception e)
            {
                analytics.SetException(e);
            }
        });
                            
        // This is set as soon as the background task has been started; it does not wait for the
        // task to finish.
        IsLoadingData = false;
    }

    /// <summary>
    /// Copies the whole file into memory and rewinds the copy to position 0, so the caller reads
    /// from the start. The returned stream belongs to the caller.
    /// </summary>
    public static Stream ReadFileToStream(string filePath)
    {
        FileStream source = File.OpenRead(filePath);
        MemoryStream memoryStream = new MemoryStream();
        source.CopyTo(memoryStream);
        memoryStream.Position = 0;
        source.Close();
               
        return memoryStream;
    }

    public override void ReverseInit(object returnedData)
    {
        base.ReverseInit(returnedData);

        // Only LoginResult data is handled; any other returned object is ignored after the base
        // call.
        if (returnedData is LoginResult loginResult)
        {
            // Accounts are matched by rental agreement number, so logging in again with the same
            // agreement updates that entry instead of adding a duplicate.
            var loginResultRentalItem = RentalItems.FirstOrDefault(li =>
                            li.RentalAgreementNumber == loginResult.RentalAgreementNumber);

            if (loginResultRentalItem == null)
            {
                // The name is trimmed, so a Firstname of "Ann" with an empty Surname gives "Ann"
                // rather than "Ann ".
                RentalPayment payment = new RentalPayment()
                {
                    RentalAgreementNumber = loginResult.RentalAgreementNumber,
                    DateOfBirth = loginResult.DateOfBirth,
                    Barcode = loginResult.Barcode,
                    Balance = loginResult.Balance,
                    FirstName = loginResult.Firstname,
                    Surname = loginResult.Surname,
                    Name = $"{loginResult.Firstname} {loginResult.Surname}".Trim(),
                    LastRefreshed = DateTime.Now
                };

                RentalItems.Add(payment);
                // A newly added item is last, so this sets SelectedIndex to Count - 1.
                SelectedIndex = RentalItems.IndexOf(payment);
            }
            else
            {
                // The update path refreshes the balance, names and date of birth, but leaves
                // Barcode and LastRefreshed as they were.
                loginResultRentalItem.Balance = loginResult.Balance;
                loginResultRentalItem.FirstName = loginResult.Firstname;
                loginResultRentalItem.Surname = loginResult.Surname;
                loginResultRentalItem.DateOfBirth = loginResult.DateOfBirth;
                loginResultRentalItem.Name = $"{loginResult.Firstname} {loginResult.Surname}".Trim();
                SelectedIndex = RentalItems.IndexOf(loginResultRentalItem);
            }

            // Set explicitly because the update path changes no collection item, so the
            // CollectionChanged handler does not run.
            HasBarcodeData = true;

            RaisePropertyChanged(nameof(RentalItems));
            // Raised explicitly because the SelectedIndex setter returns early when the index is
            // unchanged, for example when the updated account was already selected.
            RaisePropertyChanged(nameof(SelectedIndex));

            // The save is not awaited; the page carries on while the list is written.
            _fileService.SaveItem(this.RentalItems.ToArray(), "RentalItems").RunForget();
        }
    }

    /// <summary>
    /// Each read of this property builds a new Command instance.
    /// </summary>
    public Command ViewPublicHousingCommand => new Command(async () => await CoreMethods.PushPageModel<PublicHousingPageModel>());

    private ObservableCollection<RentalPayment> _rentalItems = new ObservableCollection<RentalPayment>();
	public ObservableCollection<RentalPayment> RentalItems
    {
        get => _rentalItems;
        set
        {
            // ObservableCollection does not override Equals, so this compares references: only
            // assigning the same instance is ignored.
            if (object.Equals(_rentalItems, value))
                return;

            _rentalItems = value;
            RaisePropertyChanged(nameof(SelectedItem));
            RaisePropertyChanged(nameof(SelectedRentalBarcode));
            RaisePropertyChanged(nameof(RentalItems));
        }
    }

    protected override void ViewIsAppearing(object sender, EventArgs e)
    {
		base.ViewIsAppearing(sender, e);

        // On the very first launch ever, the onboarding page replaces the current page; later
        // appearances skip this check entirely.
        if (!hasShownOnboarding)
        {
            hasShownOnboarding = true;

            if (VersionTracking.Default.IsFirstLaunchEver)
            {
                App.SetCurrentPage(new BoardingOne(analytics));
            }                          
        }
    }

    private bool _hasBarcodeData;
    public bool HasBarcodeData
    {
        get => _hasBarcodeData;
        set
        {
            if (_hasBarcodeData == value)
                return;

            _hasBarcodeData = value;
            RaisePropertyChanged(nameof(HasBarcodeData));
        }
    }

    public Command SettingsCommand => new Command(async () =>
    {
        // The created form is kept in _currentForm and also passed as init data to the form page.
        _currentForm = await SettingsApplicationForm.Create(Analytics, _fileService);
        await CoreMethods.PushPageModel<ApplicationFormPageModel>(_currentForm);
    });

    int selectedIndex;
    public int SelectedIndex
    {
        get => selectedIndex;
        set
        {
            if (this.selectedIndex == value)
                return;

            this.selectedIndex = value;
            RaisePropertyChanged(nameof(SelectedItem));
            RaisePropertyChanged(nameof(SelectedRentalBarcode));
            RaisePropertyChanged(nameof(SelectedIndex));
        }
    }

    /// <summary>
    /// Any index outside 0..Count-1 gives null; for example, -1 after the last account is removed.
    /// </summary>
    public RentalPayment SelectedItem => (SelectedIndex >= 0 && SelectedIndex < RentalItems.Count) ? RentalItems[SelectedIndex] : null;

    /// <summary>
    /// Null when nothing is selected or the selected item has no barcode.
    /// </summary>
    public string SelectedRentalBarcode => SelectedItem?.Barcode?.RentalBarcode;

    public Command ShowTenancyFormsCommand => new Command(async () => await CoreMethods.PushPageModel<PublicHousingPageModel>());

    public Command ShowContactUsCommand => new Command(async () => await CoreMethods.PushPageModel<ContactUsPageModel>());

    public Command AddLoginCommand => new Command(async () => await CoreMethods.PushPageModel<LoginPageModel>());
    /// <summary>
    /// Passes the whole list together with the selected item, so the details page gets both.
    /// </summary>
    public Command DetailsCommand => new Command(async () => await CoreMethods.PushPageModel<BalanceDetailsPageModel>(new Tuple<ObservableCollection<RentalPayment>, RentalPayment> (RentalItems, SelectedItem)));

    public static Command ApplyForPublicHousingCommand => new Command(async () =>
    {
        await Launcher.OpenAsync(new Uri(@"https://www.qld.gov.au/housing/public-community-housing/apply-for-housing", UriKind.Absolute));
    });
    public static Command OnlineResourcesCommand => new Command(async () => await Launcher.OpenAsync(new Uri(@"https://www.google.com.au", UriKind.Absolute)));

    public Command RefreshCommand => new Command(async () =>
    {
        try
        {
            IsLoadingData = true;

            Analytics.TrackEvent("HomePage", "Refresh", "");

            // Balances are fetched one account at a time. If one call throws, the loop stops and
            // the save is skipped, but accounts already updated keep their new balances in memory.
            foreach (var item in this.RentalItems)
            {
                var value = await _webService.RentalBalance(item.RentalAgreementNumber, item.DateOfBirth);
                item.Balance = value;
                item.LastRefreshed = DateTime.Now;
            }

            await _fileService.SaveItem(this.RentalItems.ToArray(), "RentalItems");
        }
        catch (Exception e)
        {
            IsLoadingData = false;
            Analytics.SetException(e);
            await _dialogs.AlertAsync(e.Message, "Error refreshing");
            return;
        }
        finally
        {
            IsLoadingData = false;
        }
    });

    public Command LogoutCommand => new Command(async () =>
    {
        try
        {
            IsLoadingData = true;

            if (SelectedItem != null)
            {
                Analytics.TrackEvent("HomePage", "Logout", "");

                // Kept in a local variable because SelectedItem changes once the item is removed
                // and the index moves.
                var selectedItem = SelectedItem;
                this.RentalItems.Remove(selectedItem);
                // Selects the new last item; with an empty list this becomes -1, which makes
                // SelectedItem null. It is raised even when the index stays the same, so
                // App.CurrentDetails follows the item now selected.
                SelectedIndex = RentalItems.Count - 1;
                RaisePropertyChanged(nameof(SelectedIndex));
                await _fileService.SaveItem(this.RentalItems.ToArray(), "RentalItems");

                // Built from the removed account, so its names, agreement number and date of birth
                // stay stored under "LastLogin" after removal.
                var lastLogin = new LastLogin()
                {
                    Firstname = selectedItem.FirstName,
                    Surname = selectedItem.Surname,
                    RentalAgreementNumber = selectedItem.RentalAgreementNumber,
                    DateOfBirth = selectedItem.DateOfBirth
                };

                await _fileService.SaveItem(lastLogin, "LastLogin");
            }
        }
        catch (Exception e)
        {
            IsLoadingData = false;
            Analytics.SetException(e);
            await _dialogs.AlertAsync(e.Message, "Error refreshing");
            return;
        }
        finally
        {
            IsLoadingData = false;
        }
    });

    public Command ShowMaintenanceBarcodeCommand => new Command(async () =>
    {
        // The flag is set before the alert is shown, so the barcode is already visible behind it.
        // It stays on until HideMaintenanceCommand clears it.
        IsShowingMaintenanceBarcode = true;

        await _dialogs.AlertAsync("You can use this app to make your repayment at Australia Post as you would with your repayment card.");
    });

    public Command HideMaintenanceCommand => new Command(() => IsShowingMaintenanceBarcode = false);

    public Command ShowRentalBarcodeCommand => new Command(async () =>
    {
        IsShowingRentalBarcode = true;

        await _dialogs.AlertAsync("You can use this app to make your repayment at Australia Post as you would with your repayment card.");
    });

    public Command ShowBarcodeCommand => new Command(() =>
    {
        // Each option runs the matching show command. Cancel is set as the destructive option with
        // an empty action, so choosing it just closes the sheet.
        ActionSheetConfig configuration = new ActionSheetConfig()
            .Add("Maintenance Barcode", () => ShowMaintenanceBarcodeCommand.Execute(this))
            .Add("Rental Barcode", () => ShowRentalBarcodeCommand.Execute(this));

            configuration.UseBottomSheet = false;
            configuration.Destructive = new ActionSheetOption("Cancel", () => { }, null);
            configuration.Icon = "icon.png";

            _dialogs.ActionSheet(configuration);
    });

    public Command HideRentalBarcodeCommand => new Command(() => IsShowingRentalBarcode = false);

    private bool isTestMode;
    public bool IsTestMode
    {
        get => isTestMode;
        set
        {
            if (this.isTestMode == value)
                return;

            this.isTestMode = value;
            RaisePropertyChanged(nameof(IsTestMode));
        }
    }
}

/// <summary>
/// Plain data holder pairing display text with a command to run.
/// </summary>
public class CarouselItem
{
    public string Title { get; set; }
    public string Description { get; set; }
    public string ButtonText { get; set; }
    public Command Action { get; set; }
}
