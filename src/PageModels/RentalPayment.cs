using System.ComponentModel;
using PublicHousingApp.Data;

namespace PublicHousingApp.PageModels
{
	/// <summary>
	/// One saved login on Home with its barcodes and last balance. Fody raises its changes, so a
	/// refreshed balance shows on its card.
	/// </summary>
	public class RentalPayment : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public string RentalAgreementNumber { get; set; }
		public string FirstName { get; set; }
		public string Surname { get; set; }
		public string Name { get; set; }
		public DateTime DateOfBirth { get; set; }
		public DateTime LastRefreshed { get; set; }
		public BarcodeDetail Barcode { get; set; }
		public RentalBalanceResult Balance { get; set; }
	}
}
