/*
 * Holds a single validatable flag, OptOutOfTracking, created in the constructor with no validation
 * rules attached.
 */
using PublicHousingApp.Validation;

namespace PublicHousingApp.Models
{
	public class SettingsModel : BaseModel
	{
        public SettingsModel()
		{
			OptOutOfTracking = new ValidatableObject<bool>();
		}
		ValidatableObject<bool> optOutOfTracking;
		public ValidatableObject<bool> OptOutOfTracking
		{
			get => optOutOfTracking;
			set => SetProperty(ref optOutOfTracking, value);
		}
	}
}
