/*
 * A page whose bindings read from a view model built from the given message and attachment.
 */
using App.Escola.Model;
using App.Escola.ViewModel;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDFView : ContentPage
    {
        public PDFView(Mensagem mensagem, Anexo anexo)
        {
            InitializeComponent();
            // Each page gets its own view model, built from the constructor's arguments.
            BindingContext = new PDFViewModel(mensagem, anexo);
        }
    }
}
