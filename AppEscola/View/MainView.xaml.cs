/*
 * Main page whose XAML binds to a new MainViewModel created for each instance of the page.
 */
using App.Escola.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainView : ContentPage
    {
        public MainView()
        {
            InitializeComponent();
            BindingContext = new MainViewModel();
        }
    }
}
