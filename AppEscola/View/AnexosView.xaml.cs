/*
 * Builds a compiled-XAML page whose bindings read from an AnexosViewModel created for the Mensagem
 * passed in.
 */
using App.Escola.Model;
using App.Escola.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnexosView : ContentPage
    {
        public AnexosView(Mensagem mensagem)
        {
            InitializeComponent();

            // The page keeps no reference to the message itself; only the view model receives it.
            BindingContext = new AnexosViewModel(mensagem);
        }
    }
}
