/*
 * Code-behind for a compiled XAML page that binds its markup to a FotosViewModel built from the
 * Frequencia passed in.
 */
using App.Escola.Model;
using App.Escola.ViewModel;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FotosView : ContentPage
    {
        public FotosView(Frequencia frequencia)
        {
            InitializeComponent();
            // Each page gets a new view model of its own.
            BindingContext = new FotosViewModel(frequencia);    
        }
    }
}
