/*
 * Stores two settings in MAUI Preferences, each keyed by its property's name.
 */
using System;
namespace PublicHousingApp.Utilities
{
    public static class Settings
    {
        public static DateTime SuburbsFileDate
        {
            // Returns a fixed fallback date until a value is stored.
            get => Microsoft.Maui.Storage.Preferences.Get(nameof(SuburbsFileDate), new DateTime(2018, 7, 18));
            set => Microsoft.Maui.Storage.Preferences.Set (nameof (SuburbsFileDate), value);
        }

        public static bool IsFirstTime
        {
            // Reads true until a value is stored.
            get => Microsoft.Maui.Storage.Preferences.Get(nameof(IsFirstTime), true);
            set => Microsoft.Maui.Storage.Preferences.Set(nameof(IsFirstTime), value);
        }
    }
}
