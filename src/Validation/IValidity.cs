/*
 * Contract for a self-validating object: an error list, a first error, validity, a boolean
 * Validate, change notification, and disabled and required flags.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PublicHousingApp.Validation
{
	public interface IValidity
	{
		bool IsValid { get; set; }

		bool Validate();

		ObservableCollection<string> Errors { get; set; }

		string FirstError { get; }

		event PropertyChangedEventHandler PropertyChanged;

		bool IsDisabled { get; set; }

		bool IsRequired { get; set; }
	}
}
