/*
 * Represents one page of an application form: an observable list of entries plus flags that
 * combine validity with whether the user has edited the page. IsValid is recomputed from cached
 * validator results whenever the entry list changes, and from fresh validation when Validate is
 * called.
 */
using System.ComponentModel;
using System.Linq;
using Microsoft.Maui.Controls;
using PropertyChanged;
using PublicHousingApp.Classes;

namespace PublicHousingApp.Shared.Classes.ApplicationForms
{
    public class ApplicationPage: INotifyPropertyChanged
    {
        public NotifyObservableCollection<EntryBase> Entries { get; } = new NotifyObservableCollection<EntryBase>();

        #region Constructor

        public ApplicationPage()
        {
            Entries.CollectionChanged += (sender, args) =>
            {
                // Hidden entries and entries without a validator count as valid, so an empty page
                // is valid.
                IsValid = Entries.All(e => !e.IsVisible || e.Validatable == null || e.Validatable.IsValid);
            };
        }

        #endregion

        #region Methods

        public bool Validate()
        {
            // Count validates every visible entry, so each failing entry shows its message.
            IsValid = Entries.Count(e => e.Validatable != null && e.IsVisible && !e.Validatable.Validate()) == 0;
            return IsValid;
        }

        #region Properties

        public string Title { get; set; }

        public bool IsActive { get; set; }

        public int PageNumber { get; set; }

        public Command ProcessTapCommand { get; set; }

        public bool IsValid { get; private set; }

        /// <summary>
        /// Errors show only after the page is edited, so a new, invalid page is not flagged.
        /// </summary>
        public bool HasError => !IsValid && IsEdited;

        /// <summary>
        /// Raises a change notification even when the same value is assigned again.
        /// </summary>
        [DoNotCheckEquality]
        public bool IsEdited { get; set; }

        public bool IsNotEdited => !IsEdited;

        public bool IsComplete => IsValid && IsEdited;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #endregion
    }
}
