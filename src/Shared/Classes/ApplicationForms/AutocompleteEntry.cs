/*
 * Text entry extended with suggestion data: a ready ItemsSource list and a delegate that can
 * produce one, both notifying listeners only on change.
 */
using System.Collections;

namespace PublicHousingApp.Shared.Classes.ApplicationForms
{
    public class AutocompleteEntry : TextEntry
    {
        IList _ItemsSource;
        public IList ItemsSource
        {
            get => _ItemsSource;
            set
            {
                if (Equals(_ItemsSource, value))
                    return;
                _ItemsSource = value;
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        Func<IList> _ItemsSourceDelegate;
        public Func<IList> ItemsSourceDelegate
        {
            get => _ItemsSourceDelegate;
            set
            {
                // Delegates compare equal when they wrap the same method and target, so assigning
                // an equivalent delegate again raises no notification.
                if (Equals(_ItemsSourceDelegate, value))
                    return;
                _ItemsSourceDelegate = value;
                OnPropertyChanged(nameof(ItemsSourceDelegate));
            }
        }
    }
}
