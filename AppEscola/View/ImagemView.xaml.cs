/*
 * Page that shows the image at a given path; the path goes to a new ImagemViewModel, which its
 * XAML bindings read.
 */
using App.Escola.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagemView : ContentPage
    {
        /// <summary>
        /// Shows the image saved at caminho.
        /// </summary>
        public ImagemView(string caminho)
        {
            InitializeComponent();
            BindingContext = new ImagemViewModel(caminho);
        }
    }
}
