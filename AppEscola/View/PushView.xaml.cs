/*
 * Page that binds to a new PushViewModel and broadcasts a "PushSet" message whenever its switch
 * state-change handler runs.
 */
using App.Escola.ViewModel;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace App.Escola.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PushView : ContentPage
    {
        public PushView()
        {
            InitializeComponent();
            BindingContext = new PushViewModel();
        }

        void PushChanged(object sender, SwitchStateChangedEventArgs e)
        {
            // The message carries only this page as sender, not the new switch state, so
            // subscribers must read that elsewhere.
            MessagingCenter.Send(this, "PushSet");
        }
    }
}
