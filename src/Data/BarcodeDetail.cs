/*
 * Holds BPay biller, reference and barcode details for the maintenance and rental accounts of one
 * rental agreement.
 */
namespace PublicHousingApp.Data
{
    public class BarcodeDetail
    {
        private string _maintenanceBarcode;
        private string _rentalBarcode;

        public string MaintenanceBPayBiller { get; set; }
        public string MaintenanceBPayRef { get; set; }
        /// <summary>
        /// The setter stores the raw value, but the getter turns null, empty or whitespace into
        /// null; for example "  " reads back as null, so callers need only a null check.
        /// </summary>
        public string MaintenanceBarcode
        {
            get => !string.IsNullOrWhiteSpace(_maintenanceBarcode) ? _maintenanceBarcode : null ;
            set => _maintenanceBarcode = value;
        }
        public string MaintenanceBarcodeSubtext { get; set; }
        public string RentalAgreementNumber { get; set; }
        public string RentalBPayBiller { get; set; }
        public string RentalBPayRef { get; set; }
        public string RentalBarcode
        {
            get => !string.IsNullOrWhiteSpace(_rentalBarcode) ? _rentalBarcode : null;
            set => _rentalBarcode = value;
        }
        public string RentalBarcodeSubtext { get; set; }
    }
}
