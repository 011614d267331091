/*
 * Holds the data behind the add-household-member form: fixed picker option lists plus one
 * ValidatableHouseholdMemberAdd exposed as Tenant. The option arrays are marked JsonIgnore, so
 * when Newtonsoft.Json serializes this model only the member data and base-class state go out, not
 * the lookup tables. Each list opens with a -1 entry whose text is a single space, giving the
 * picker an unselected row.
 */
using Newtonsoft.Json;
using PublicHousingApp.Classes;

namespace PublicHousingApp.Models
{
    public class AddHouseholdMemberAddMemberModel : BaseModel
    {
        [JsonIgnore]
        public PickerItem[] RelationToTenantOptions = new PickerItem[]
        {
            new PickerItem(-1, " "),
            new PickerItem(1, "Spouse/Partner"),
            new PickerItem(2, "Dependent (Son, Daughter)"),
            new PickerItem(3, "Resident (Friend, Relative)"),
        };

        [JsonIgnore]
        public PickerItem[] PartnerOrChildOptions = new PickerItem[]
        {
            new PickerItem(-1, " "),
            new PickerItem(4, "None"),
            new PickerItem(5, "Yes, Spouse/Partner"),
            new PickerItem(6, "Yes, Dependent (Son, Daughter)"),
        };

        /// <summary>
        /// The ids do not follow display order: "None of the above" is listed last but carries id
        /// 1, so code should match on the id, never on the index.
        /// </summary>
        [JsonIgnore]
        public PickerItem[] IndigenousOrigins = new PickerItem[]
{
            new PickerItem(-1, " "),
            new PickerItem(2, "Aboriginal"),
            new PickerItem(3, "Torres Strait Islander"),
            new PickerItem(4, "Aboriginal and Torres Strait Islander"),
            new PickerItem(1, "None of the above"),
};

        [JsonIgnore]
        public PickerItem[] TypesOfIncome = new PickerItem[]
        {
            new PickerItem(-1, " "),
            new PickerItem(2, "Wages"),
            new PickerItem(3, "Pension"),
            new PickerItem(4, "Allowance"),
            new PickerItem(5, "Family payments"),
            new PickerItem(1, "Other"),
        };

        /// <summary>
        /// Here the id equals the day count, 0 to 7, so a chosen id can be read directly as a
        /// number of days; -1 still marks no choice.
        /// </summary>
        [JsonIgnore]
        public PickerItem[] DaysPerWeek = new PickerItem[]
        {
            new PickerItem(-1, " "),
            new PickerItem(0, "0 day"),
            new PickerItem(1, "1 day"),
            new PickerItem(2, "2 days"),
            new PickerItem(3, "3 days"),
            new PickerItem(4, "4 days"),
            new PickerItem(5, "5 days"),
            new PickerItem(6, "6 days"),
            new PickerItem(7, "7 days"),
        };

        private ValidatableHouseholdMemberAdd _member;

        /// <summary>
        /// Tenant is set at construction, so it starts non-null unless a caller later assigns null.
        /// </summary>
        public AddHouseholdMemberAddMemberModel()
        {
            Tenant = new ValidatableHouseholdMemberAdd();
        }

        public ValidatableHouseholdMemberAdd Tenant
        {
            get => _member;
            set
            {
                // Skips the change notification when the same instance is assigned again.
                if (Equals(_member, value)) return;
                _member = value;
                RaisePropertyChanged(nameof(Tenant));
            }
        }
    }
}
