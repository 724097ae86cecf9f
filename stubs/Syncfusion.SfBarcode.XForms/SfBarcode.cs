// Stand-in for Syncfusion's barcode view (Syncfusion.SfBarcode.XForms), which no registry here
// serves. It holds the text it encodes and its symbology; nothing is drawn.
using Xamarin.Forms;

namespace Syncfusion.SfBarcode.XForms
{
    public enum BarcodeSymbolType
    {
        QRCode
    }

    public class SfBarcode : Xamarin.Forms.View
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SfBarcode));

        public static readonly BindableProperty SymbologyProperty =
            BindableProperty.Create(nameof(Symbology), typeof(BarcodeSymbolType), typeof(SfBarcode), BarcodeSymbolType.QRCode);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public BarcodeSymbolType Symbology
        {
            get { return (BarcodeSymbolType)GetValue(SymbologyProperty); }
            set { SetValue(SymbologyProperty, value); }
        }
    }
}
