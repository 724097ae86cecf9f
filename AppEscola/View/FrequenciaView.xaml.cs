/*
 * XAML page whose bindings resolve against a FrequenciaViewModel built from the idaluno string
 * passed to its constructor.
 */
using App.Escola.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FrequenciaView : ContentPage
    {
        public FrequenciaView(string idaluno)
        {
            InitializeComponent();
            // Each page gets its own view model, so pages for different idaluno values share no
            // state.
            BindingContext = new FrequenciaViewModel(idaluno);
        }
    }
}
