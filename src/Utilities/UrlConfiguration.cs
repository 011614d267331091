using System;
using Microsoft.Maui.Devices;

namespace PublicHousingApp.Utilities
{
    public class UrlConfiguration
    {
        /// <summary>
        /// The housing self service; the environment variable PUBLICHOUSING_SELFSERVICE_URL points it elsewhere
        /// </summary>
        static string HousingSelfServiceUrl => Environment.GetEnvironmentVariable("PUBLICHOUSING_SELFSERVICE_URL") ?? "https://selfservice.housing.example/";
        /// <summary>
        /// The boan loan self service API; the environment variable PUBLICHOUSING_BONDLOAN_URL points it elsewhere
        /// </summary>
        static string BondLoanSelfServiceApi => Environment.GetEnvironmentVariable("PUBLICHOUSING_BONDLOAN_URL") ?? "https://bondloans.housing.example/api/SelfService/";
        /// <summary>
        /// The version string
        /// </summary>
        const string VersionString = "V2";
        /// <summary>
        /// The housing self service go URL
        /// </summary>
        static string HousingSelfServiceGoUrl => HousingSelfServiceUrl + "Go/";
        /// <summary>
        /// The housing self service API
        /// </summary>
        static string HousingSelfServiceApi => HousingSelfServiceUrl + "/api/" + VersionString + "/";
        /// <summary>
        /// The default emergency contact string
        /// </summary>
        internal const string DefaultEmergencyContactString = "[\"<%13 00 00%> (13HELP)\"]";

        /// <summary>
        /// Gets the external links URL.
        /// </summary>
        /// <value>The external links URL.</value>
        public static string ExternalLinksUrl => "https://www.government.example/housing/public-community-housing/public-housing-tenants";
        /// <summary>
        /// Gets the application information page URL.
        /// </summary>
        /// <value>The application information page URL.</value>
        public static string AppInfoPageUrl => "https://www.government.example/housing/renting/rent-assistance/housing-assist-app";

        public static string HousingServiceFinderUrl => "https://servicefinder.housing.example/#/";
        /// <summary>
        /// Gets the request for maintenance URL.
        /// </summary>
        /// <value>The request for maintenance URL.</value>
        public static string RequestForMaintenanceUrl => GetHousingSelfServiceGoUrl("OMRH");

        /// <summary>
        /// Gets the complaints URL.
        /// </summary>
        /// <value>The complaints URL.</value>
        public static string ComplaintsUrl => "https://www.housing.example/contact/complaints-compliments/";
        /// <summary>
        /// Gets the feedback URL.
        /// </summary>
        /// <value>The feedback URL.</value>
        public static string FeedbackUrl => "https://feedback.housing.example/housing-tell-us-about-your-experience/";
        /// <summary>
        /// Gets the contact us URL.
        /// </summary>
        /// <value>The contact us URL.</value>
        public static string ContactUsUrl => "https://www.government.example/housing/public-community-housing/housing-service-centre";
        /// <summary>
        /// Gets the privacy URL.
        /// </summary>
        /// <value>The privacy URL.</value>
        public static string PrivacyUrl => "http://www.department.example/aboutus/Pages/privacy.aspx";
        /// <summary>
        /// Gets the housing service centres URL.
        /// </summary>
        /// <value>The housing service centres URL.</value>
        public static string HousingServiceCentresUrl => GetHousingSelfServiceGoUrl("housing-service-centre-web");


        /// <summary>
        /// Gets the housing self service go URL.
        /// </summary>
        /// <param name="urlCode">The URL code.</param>
        /// <returns>System.String.</returns>
        public static string GetHousingSelfServiceGoUrl (string urlCode)
        {
            // The code is appended unescaped, e.g. "OMRH" gives ".../Go/OMRH".
            return $"{HousingSelfServiceGoUrl}{urlCode}";
        }

        /// <summary>
        /// Gets the housing self service API.
        /// </summary>
        /// <param name="apiCode">The API code.</param>
        /// <returns>System.String.</returns>
        public static string GetHousingSelfServiceApi (HousingSelfServiceCode apiCode)
        {
            // Uses the enum member name as the path segment, so renaming a member changes the URL
            // it builds.
            return GetHousingSelfServiceApi (apiCode.ToString ());
        }

        /// <summary>
        /// Gets the housing self service API.
        /// </summary>
        /// <param name="apiCode">The API code.</param>
        /// <returns>System.String.</returns>
        public static string GetHousingSelfServiceApi (string apiCode)
        {
            // HousingSelfServiceApi already holds a double slash after the host, because the base
            // ends with "/" and "/api/" is appended, e.g.
            // ".../housing.example//api/V2/Mobile/Absence".
            return $"{HousingSelfServiceApi}Mobile/{apiCode}";
        }

        /// <summary>
        /// Gets the suburb file API.
        /// </summary>
        /// <param name="fileDate">The file date.</param>
        /// <returns>System.String.</returns>
        public static string GetSuburbFileApi (DateTime fileDate)
        {
            // Uses version V1 rather than VersionString, and the "s" format writes the date in
            // sortable form such as 2018-07-18T00:00:00, with no offset.
            return $"{HousingSelfServiceUrl}/api/V1/SuburbValidation/GetCSV?queryDate={fileDate:s}";
        }

        /// <summary>
        /// Enum HousingSelfServiceCode
        /// </summary>
        public enum HousingSelfServiceCode
        {
            /// <summary>
            /// Member names are sent as path segments, so they must match the server's action names
            /// exactly.
            /// </summary>
            AddHouseholdMember,
            RemoveHouseholdMember,
            Absence,
            AssistanceRequest,
            UpdateDetails,
            UpdateBondLoanDetails
        }

        /// <summary>
        /// Enum BLBSSelfServiceCode
        /// </summary>
        public enum BLBSSelfServiceCode
        {
            /// <summary>
            /// Member names become the last path segment of the bond loan API URL, so renaming one
            /// changes the endpoint it reaches.
            /// </summary>
            BondLoanBalance,
            BondLoanApplicationStatus,
            GetEmergencyContactsV2,
            GetEmergencyContactsV3,
            RentBalance,
            BondLoanBarcode,
            RentalPaymentBarcode
        }

        /// <summary>
        /// Gets the boan loan self service API.
        /// </summary>
        /// <param name="apiCode">The API code.</param>
        /// <returns>System.String.</returns>
        public static string GetBLBSSelfServiceApi (BLBSSelfServiceCode apiCode)
        {
            // Builds the same URL as passing the enum's name as a string.
            return GetBLBSSelfServiceApi (apiCode.ToString ());
        }

        /// <summary>
        /// Gets the boan loan self service API.
        /// </summary>
        /// <param name="apiCode">The API code.</param>
        /// <returns>System.String.</returns>
        public static string GetBLBSSelfServiceApi (string apiCode)
        {
            // No separator is added, because BondLoanSelfServiceApi already ends with "/".
            return $"{BondLoanSelfServiceApi}{apiCode}";
        }
        /// <summary>
        /// Gets the user agent.
        /// </summary>
        /// <value>The user agent.</value>
        public static string UserAgent  {
            get {
                // Android is checked first; any other platform falls through to "NativeHost".
                if (DeviceInfo.Current.Platform == DevicePlatform.Android)
                    return "Android";
                if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
                    return "iPhone";
                return "NativeHost";
            }
        }
    }

}
