using System;
using PublicHousingApp.Validation;
using PublicHousingApp.Validation.Rules;

namespace PublicHousingApp.Classes
{
    public class ValidatableHouseholdMemberRemove : ValidatableHouseholdMember
    {
        private ValidatableObject<DateTime?> _dateMoveOut;
        public ValidatableObject<DateTime?> DateMoveOut
        {
            get => _dateMoveOut;
            set
            {
                if (Equals(_dateMoveOut, value))
                    return;

                _dateMoveOut = value;
                RaisePropertyChanged(nameof(DateMoveOut));
            }
        }

        public ValidatableHouseholdMemberRemove()
        {
            DateMoveOut = new ValidatableObject<DateTime?>();

            // Subscribed after the initial assignment, so the object created above gets no rule;
            // only objects assigned later get DateRequiredRule.
            this.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(DateMoveOut))
                {
                    // Adds to whichever object was just assigned. The equality check in the setter
                    // keeps a reassignment of the same value from adding a second rule.
                    DateMoveOut!.Validations.Add(new DateRequiredRule());
                }
            };
        }
    }
}
