/*
 * Builds the page from its XAML and binds it to a new MensagensViewModel created for the given
 * idaluno.
 */
using App.Escola.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MensagensView : ContentPage
    {
        public MensagensView(String idaluno)
        {
            InitializeComponent();

            // The page keeps no copy of idaluno; only the view model receives it.
            BindingContext = new MensagensViewModel(idaluno);
        }
    }
}
