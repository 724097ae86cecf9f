/*
 * Xamarin.Forms page code-behind that loads its XAML layout, then binds it to an
 * AlunoAddViewModel.
 */
using App.Escola.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlunoAddView : ContentPage
    {
        public AlunoAddView()
        {
            InitializeComponent();
            // Each page gets its own new view model, assigned after InitializeComponent creates
            // the XAML controls.
            BindingContext = new AlunoAddViewModel();
        }
    }
}
