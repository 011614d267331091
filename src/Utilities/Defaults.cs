/*
 * Supplies a default date of birth fifty years before today.
 */
using System;

namespace PublicHousingApp.Utilities
{
    public class Defaults
    {
        public static DateTime DateOfBirth => DateTime.Today.AddYears(-50);
    }
}
