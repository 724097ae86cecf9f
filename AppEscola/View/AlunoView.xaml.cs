/*
 * Xamarin.Forms page whose XAML bindings read from an AlunoViewModel built from the idaluno it
 * receives.
 */
using App.Escola.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlunoView : ContentPage
    {

        public AlunoView(string idaluno)
        {
            InitializeComponent();
            // Set after InitializeComponent, once the XAML elements exist to bind.
            BindingContext = new AlunoViewModel(idaluno);
        }
    }
}
