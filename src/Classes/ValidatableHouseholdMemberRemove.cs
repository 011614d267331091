/*
 * Gives a household member a validatable move-out date; assigning a new date object raises a
 * change notification, and the constructor's handler responds by adding a DateRequiredRule to that
 * object.
 */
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
                // An equal value returns before the notification, so reassigning the current
                // object adds no second DateRequiredRule.
                if (Equals(_dateMoveOut, value))
                    return;

                _dateMoveOut = value;
                RaisePropertyChanged(nameof(DateMoveOut));
            }
        }

        public ValidatableHouseholdMemberRemove()
        {
            // Subscribed before the initial assignment below, so that object and every object
            // assigned later get DateRequiredRule.
            this.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(DateMoveOut))
                {
                    // Assigning null to DateMoveOut makes this line throw.
                    DateMoveOut!.Validations.Add(new DateRequiredRule());
                }
            };
            DateMoveOut = new ValidatableObject<DateTime?>();
        }
    }
}
