/*
 * Adds nothing to ObservableCollection<T> and behaves exactly like it.
 */
using System.Collections.ObjectModel;

namespace PublicHousingApp.Shared.Classes.ApplicationForms
{
	public class NotifyObservableCollection<T> : ObservableCollection<T>
	{
	}
}
