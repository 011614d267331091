/*
 * Login outcome as public fields: the tenant's identity plus their barcode details and rental
 * balances.
 */
using System;

namespace PublicHousingApp.Data
{
    public class LoginResult
    {
        public string Firstname;
        public string Surname;
        public string RentalAgreementNumber;
        public DateTime DateOfBirth;
        public BarcodeDetail Barcode;
        public RentalBalanceResult Balance;
    }
}
