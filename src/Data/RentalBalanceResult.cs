/*
 * Holds rental and maintenance balances; Summary formats both as currency in the current culture
 * and leaves out Rent.
 */
namespace PublicHousingApp.Data
{
    public class RentalBalanceResult : BaseResult
    {
        public double RentBalance { get; set; }
        public double MaintenanceBalance { get; set; }
        public double Rent { get; set;  }
        public string Summary => $"Balances: Rent: {RentBalance:C}, Maint: {MaintenanceBalance:C}";
    }
}
