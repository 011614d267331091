/*
 * Text entry carrying a date: a nullable chosen DateTime, which may be empty, and a non-null
 * DefaultDate, which stays DateTime.MinValue until set; both notify only on change.
 */
using System;

namespace PublicHousingApp.Shared.Classes.ApplicationForms
{
    public class DateEntry : TextEntry
    {
        DateTime? _DateTime;
        public DateTime? DateTime
        {
            get => _DateTime;
            set
            {
                // Two nulls compare equal, so clearing an already empty date raises nothing.
                if (Equals(_DateTime, value))
                    return;
                _DateTime = value;
                OnPropertyChanged(nameof(DateTime));
            }
        }

        DateTime _DefaultDate;
        public DateTime DefaultDate
        {
            get => _DefaultDate;
            set
            {
                if (Equals(_DefaultDate, value))
                    return;
                _DefaultDate = value;
                OnPropertyChanged(nameof(DefaultDate));
            }
        }
    }
}
