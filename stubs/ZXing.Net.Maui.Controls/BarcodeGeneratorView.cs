// Stand-in for the ZXing.Net.Maui.Controls package, which no registry serves: a view with the
// bindable properties the app sets. Barcode rendering is not rebuilt.
namespace ZXing.Net.Maui
{
    public enum BarcodeFormat { Code128, QrCode }
}

namespace ZXing.Net.Maui.Controls
{
    public class BarcodeGeneratorView : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(string), typeof(BarcodeGeneratorView));
        public static readonly BindableProperty FormatProperty = BindableProperty.Create(nameof(Format), typeof(BarcodeFormat), typeof(BarcodeGeneratorView), BarcodeFormat.QrCode);
        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(BarcodeGeneratorView), Colors.Black);

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public BarcodeFormat Format
        {
            get => (BarcodeFormat)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }

        public Color ForegroundColor
        {
            get => (Color)GetValue(ForegroundColorProperty);
            set => SetValue(ForegroundColorProperty, value);
        }
    }

    public static class AppHostBuilderExtensions
    {
        /// <summary>
        /// Returns the builder unchanged and registers nothing, whereas the package's version
        /// registers handlers for its barcode views.
        /// </summary>
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }
}
