/*
 * Page that builds a DNEViewModel from the given Aluno, binds to it, sends a "Portrait" message on
 * appearing, and opens two web pages in the system browser from button handlers.
 */
using App.Escola.Model;
using App.Escola.Service;
using App.Escola.ViewModel;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DNEView : ContentPage
    {
        readonly DNEViewModel _dneViewModel;
        public DNEView(Aluno aluno)
        {
            InitializeComponent();
            _dneViewModel = new DNEViewModel(aluno);
            BindingContext = _dneViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Send(this, "Portrait");
        }

        private async void OnButtonClicked(object sender, EventArgs e)
        {
            // The path added to the base address is the lowercased result of Tools.IdSistema.
            await Browser.OpenAsync("https://vendas.loja-dne.example/" + Tools.IdSistema().ToLower(), BrowserLaunchMode.SystemPreferred);
        }

        async void ValidarClicked(object sender, EventArgs e)
        {
            // The address is read from the view model's URL property each time the button is
            // clicked.
            await Browser.OpenAsync(_dneViewModel.URL, BrowserLaunchMode.SystemPreferred);
        }
    }
}
