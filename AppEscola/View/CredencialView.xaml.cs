/*
 * Code-behind for a compiled XAML page that builds its markup, then binds it to a new
 * CredencialViewModel.
 */
namespace App.Escola.View
{
    using global::App.Escola.ViewModel;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CredencialView : ContentPage
    {
        public CredencialView()
        {
            this.InitializeComponent();

            // Each page instance gets its own view model, so no state is shared between pages.
            this.BindingContext = new CredencialViewModel();
        }
    }
}
