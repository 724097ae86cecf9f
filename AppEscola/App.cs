/*
 * Builds the app's first screen at construction. It registers a component license and starts push
 * notifications. It then chooses the start page from whether saved credentials exist: the login
 * page if not, the main page otherwise. Any exception during this setup shows a warning page
 * instead.
 */
using App.Escola.Service;
using App.Escola.View;
using OneSignalSDK.Xamarin;
using Xamarin.Forms;

namespace App.Escola
{
    public partial class App : Application
    {
        public App()
        {
            // Registra a licença do Syncfusion
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            InitializeComponent();

            try
            {
                // Inicializa as configurações do OneSignal;
                OneSignal.Default.Initialize(Tools.OneSignalAppId());
                OneSignal.Default.PromptForPushNotificationsWithUserResponse();

                // NavigationPage para exibição da página principal
                NavigationPage np;

                // Verifica se as credenciais do usuário estão salvas localmente.
                if (AuthService.TokenCheck() == false)
                {
                    // Carrega a página de login;
                    np = new NavigationPage(new LoginView());
                    np.BarBackgroundColor = Color.Black;
                    // This throws if "CorDestaque" is missing or is not a Color, and the catch
                    // below then shows the warning page.
                    np.BarTextColor = (Color)Application.Current.Resources["CorDestaque"];
                }
                else
                {
                    np = new NavigationPage(new MainView());
                }
                MainPage = np;

            }
            catch (System.Exception ex)
            {
                // Passing the exception message makes the failure visible rather than leaving the
                // app without a main page.
                MainPage = new NavigationPage(new WarningView(ex.Message));
            }
        }

        /// <summary>
        /// Start, sleep and resume add nothing to the base behavior.
        /// </summary>
        protected override void OnStart()
        {

        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {

        }
    }
}
