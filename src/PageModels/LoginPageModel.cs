/*
 * Page model for the login screen: it holds four validatable fields, attaches rules to three of
 * them in the constructor, and prefills them from a saved LastLogin record on a background task.
 * LoginCommand checks validity, then calls the web service twice with the rental agreement number
 * and date of birth: once for a barcode and once for a rental balance. It packs those results with
 * the entered details into a LoginResult and pops the page with that result as return data.
 * Failures along the way are logged to analytics and shown in an alert.
 */
using System;
using System.Threading.Tasks;
using Controls.UserDialogs.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using PublicHousingApp.Data;
using PublicHousingApp.Services;
using PublicHousingApp.Validation;
using PublicHousingApp.Validation.Rules;

namespace PublicHousingApp.PageModels
{
    public class LoginPageModel : BasePageModel
    {
        IWebService _webService;
        private readonly IFileService _fileService;

        ValidatableObject<string> _firstName = new ValidatableObject<string>();
        ValidatableObject<string> _surname = new ValidatableObject<string>();
        ValidatableObject<string> _rentalAgreementNumber = new ValidatableObject<string>();
        ValidatableObject<DateTime?> _dateOfBirth = new ValidatableObject<DateTime?>();

        /// <summary>
        /// Thirty years before today, with the time part dropped, so it moves with the current
        /// date.
        /// </summary>
        public DateTime DefaultDate => DateTime.Today.Date.AddYears(-30);

        public ValidatableObject<string> FirstName
        {
            get => _firstName;
            set
            {
                if (Equals(_firstName, value)) return;

                _firstName = value;
                RaisePropertyChanged(nameof(FirstName));
            }
        }

        public ValidatableObject<string> Surname
        {
            get => _surname;
            set
            {
                if (Equals(_surname, value)) return;

                _surname = value;
                RaisePropertyChanged(nameof(Surname));
            }
        }

        public ValidatableObject<string> RentalAgreementNumber
        {
            get => _rentalAgreementNumber;
            set
            {
                if (Equals(_rentalAgreementNumber, value)) return;

                _rentalAgreementNumber = value;
                RaisePropertyChanged(nameof(RentalAgreementNumber));
            }
        }

        public ValidatableObject<DateTime?> DateOfBirth
        {
            get => _dateOfBirth;
            set
            {
                if (Equals(_dateOfBirth, value)) return;

                _dateOfBirth = value;
                RaisePropertyChanged(nameof(DateOfBirth));
            }
        }

        private string _pageTitle = "Login";

        public LoginPageModel(IWebService webService, IFileService fileService, IAnalyticsService analytics) : base(analytics)
        {
            _webService = webService;
            _fileService = fileService;

            // Validation Rule For Rental agreement number//
            RentalAgreementNumber.Validations.Add(new IsNotNullOrEmptyRule
            {
                ValidationMessage = "Please enter a Rental agreement number.",
            });
            RentalAgreementNumber.IsRequired = true;

            // Validation Rules For DOB//
            DateOfBirth.Validations.Add(new MaximumDateRule(DateTime.Now.AddDays(-1))
            {
                ValidationMessage = "Please enter a date in the past.",
            });

            // Lower bound of 118 years before today; the interpolated message uses the DateTime's
            // default formatting, time part included.
            var earliestDate = DateTime.Today.AddYears(-118);
            DateOfBirth.Validations.Add(new MinimumDateRule(earliestDate)
            {
                ValidationMessage = $"Date of Birth must be at least {earliestDate}.",
            });

            DateOfBirth.Validations.Add(new DateRequiredRule());
            DateOfBirth.IsRequired = true;

            // Validation Rule For Surname//
            Surname.Validations.Add(new IsNotNullOrEmptyRule
            {
                ValidationMessage = "Please enter a surname.",
            });
            Surname.IsRequired = true;

            // Fired without being awaited, so the constructor returns at once and the fields may
            // be filled after the page is shown; a null record leaves them empty, and any
            // exception is only reported to analytics.
            Task.Run(async () =>
            {
                try
                {
                    var lastLogin = await _fileService.LoadItem<LastLogin>("LastLogin");
                    if (lastLogin != null)
                    {
                        FirstName.Value = lastLogin.Firstname;
                        Surname.Value = lastLogin.Surname;
                        RentalAgreementNumber.Value = lastLogin.RentalAgreementNumber;
                        DateOfBirth.Value = lastLogin.DateOfBirth;
                    }
                }
                catch (Exception ex)
                {
                    Analytics.SetException(ex);
                }
            });
        }

        public override string PageTitle
        {
            get => _pageTitle;
            set
            {
                if (string.Equals(_pageTitle, value, StringComparison.Ordinal)) return;

                _pageTitle = value;
                RaisePropertyChanged(nameof(PageTitle));
            }
        }

        /// <summary>
        /// Each read of a Command property here builds a new Command instance.
        /// </summary>
        public Command ShowNumberInfoCommand => new Command(async () =>
        {
          await AcrCustom.GetAcrDialog().AlertAsync("Your Rental agreement number is on your rent payment card or letters you have received from us.");
        });

        public Command CancelCommand => new Command(async () => await CoreMethods.PopPageModel(null, true));

        public Command LoginCommand => new Command(async () =>
        {
            try
            {
                // IsValid comes from the base class; a failure shows a generic alert and stops
                // before any network call.
                var isValid = IsValid();
                if (!isValid)
                {
                    await AcrCustom.GetAcrDialog().AlertAsync("Please check entered values");
                    return;
                }

                IsLoadingData = true;
                // The two calls run one after the other, and a missing date of birth is sent as
                // DateTime.MinValue in both.
                var barcode = await _webService.Barcode(RentalAgreementNumber.Value, DateOfBirth.Value ?? DateTime.MinValue);
                var balance = await _webService.RentalBalance(RentalAgreementNumber.Value, DateOfBirth.Value ?? DateTime.MinValue);

                var result = new LoginResult
                {
                    Firstname = FirstName.Value,
                    Surname = Surname.Value,
                    DateOfBirth = DateOfBirth.Value ?? DateTime.MinValue,
                    RentalAgreementNumber = RentalAgreementNumber.Value,
                    Barcode = barcode,
                    Balance = balance
                };

                // Passes the LoginResult as return data to the page underneath and closes this
                // one.
                await CoreMethods.PopPageModel(result, true);
            }
            catch (Exception ex)
            {
                // The finally block clears the loading flag as well, so it is reset on both the
                // success and failure paths.
                IsLoadingData = false;
                Analytics.SetException(ex);
                await AcrCustom.GetAcrDialog().AlertAsync($"{ex.Message}", "Error logging in", "Ok");
            }
            finally
            {
                IsLoadingData = false;
            }
        });
    }
}
