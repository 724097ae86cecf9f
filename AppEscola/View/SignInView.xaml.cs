/*
 * Sign-in page code-behind that loads its compiled XAML, then binds a new SignInViewModel.
 */
using App.Escola.ViewModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignInView : ContentPage
    {
        public SignInView()
        {
            InitializeComponent();
            // Each page instance gets its own view model, which the XAML bindings read from.
            BindingContext = new SignInViewModel();
        }
    }
}
