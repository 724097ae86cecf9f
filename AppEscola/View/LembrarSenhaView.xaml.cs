/*
 * Code-behind for a page that loads its compiled XAML layout, then binds it to its own new
 * LembrarSenhaViewModel.
 */
using App.Escola.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LembrarSenhaView : ContentPage
    {
        public LembrarSenhaView()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the bindings in the loaded XAML resolve against
            // this view model.
            BindingContext = new LembrarSenhaViewModel();
        }
    }
}
