/*
 * Shows one message on a page whose XAML bindings read from a view model wrapping the message
 * passed to the constructor.
 */
using App.Escola.Model;
using App.Escola.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MensagemView : ContentPage
    {
        public MensagemView(Mensagem mensagem)
        {
            InitializeComponent();
            BindingContext = new MensagemViewModel(mensagem);
        }
    }
}
