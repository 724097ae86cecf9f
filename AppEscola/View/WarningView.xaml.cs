/*
 * Shows a page whose Warning element displays the text passed to the constructor.
 */
using App.Escola.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarningView : ContentPage
    {
        public WarningView(string warning)
        {
            InitializeComponent();
            Warning.Text = warning;
        }
    }
}
