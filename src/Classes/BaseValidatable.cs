/*
 * Base for form models that need to raise PropertyChanged themselves, such as for a value computed
 * from other fields.
 */
using System.ComponentModel;

namespace PublicHousingApp.Classes
{
	public class BaseValidatable : INotifyPropertyChanged
	{
		public BaseValidatable()
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
