/*
 * Page that binds its compiled XAML layout to a PerfilViewModel built from the Aluno it receives.
 */
using App.Escola.Model;
using App.Escola.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PerfilView : ContentPage
    {
        public PerfilView(Aluno aluno)
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the XAML elements already exist.
            BindingContext = new PerfilViewModel(aluno);
        }
    }
}
