/*
 * Plain public fields holding the last login's name, rental agreement number and birth date.
 */
using System;
namespace PublicHousingApp.Data
{
    public class LastLogin
    {
        public string Firstname;
        public string Surname;
        public string RentalAgreementNumber;
        public DateTime DateOfBirth;
    }
}
