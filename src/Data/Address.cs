/*
 * Holds a street or PO box address; IsUnitStreetNoRequired is always the inverse of IsPoBox, so a
 * non-PO-box address needs a unit or street number.
 */
namespace PublicHousingApp.Data
{
    public class Address
    {
        public string UnitStreetNo { get; set; }
        public string PoBox { get; set; }
        public string Street { get; set; }
        public string SuburbPostcode { get; set; }
        public string AddressTitle { get; set; }
        public bool IsPoBox { get; set; } = false;
        public bool IsUnitStreetNoRequired => !IsPoBox;
    }
}
