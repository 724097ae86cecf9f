/*
 * Backs a student detail page: the constructor starts loading the student and then the photo on a
 * background task, and every action does nothing until Aluno is non-null. Deleting asks for
 * confirmation, removes the record, sends "Refresh" and pops the page. The profile, messages,
 * attendance and DNE actions each first pass ValidarPago and then push their own page onto the
 * navigation stack. Errors on the background loading path are sent to the main thread for their
 * alerts, while the command handlers show alerts directly.
 */
using App.Escola.Model;
using App.Escola.Service;
using App.Escola.View;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace App.Escola.ViewModel
{
    public class AlunoViewModel : INotifyPropertyChanged
    {
        #region Atributos
        Aluno _aluno;
        ImageSource _foto;
        bool _isLoading;
        /// <summary>
        /// Text describing the running operation; only Excluir sets it, just before turning on
        /// IsLoading.
        /// </summary>
        string _operacao;
        #endregion

        #region Propriedades
        public Aluno Aluno
        {
            get { return _aluno; }
            set
            {
                if (_aluno == value) return;
                _aluno = value;
                OnPropertyChanged();
            }
        }

        public ImageSource Foto
        {
            get { return _foto; }
            set
            {
                if (_foto == value) return;
                _foto = value;
                OnPropertyChanged();
            }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                if (_isLoading == value) return;
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        public string Operacao
        {
            get { return _operacao; }
            set
            {
                if (_operacao == value) return;
                _operacao = value;
                OnPropertyChanged();
            }
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public AlunoViewModel(string idaluno)
        {
            // Not awaited: the constructor returns at once, and Aluno, Foto and IsLoading change
            // later from a thread-pool thread through PropertyChanged.
            Task.Run(() => CarregarAluno(idaluno));
        }

        #region Commands
        /// <summary>
        /// Each getter returns a new Command over an async void handler, so every handler catches
        /// its own exceptions because nothing awaits it.
        /// </summary>
        public Command ExcluirTapped { get { return new Command(Excluir); } }
        public Command PerfilTapped { get { return new Command(Perfil); } }
        public Command MensagensTapped { get { return new Command(Mensagens); } }
        public Command FrequenciaTapped { get { return new Command(Frequencia); } }
        public Command DNETapped { get { return new Command(DNE); } }
        #endregion

        #region Métodos

        /// <summary>
        /// The photo has its own catch, so a photo failure shows an alert but keeps the loaded
        /// student on screen, unlike a failure in CarregarAluno, which closes the page.
        /// </summary>
        async Task CarregarFoto(string idaluno)
        {
            try
            {
                FotoApp foto = await FotosService.ObterApp(idaluno);
                // The Base64 text is decoded once here; the stream factory below wraps the same
                // bytes in a fresh MemoryStream each time the image source opens it.
                var bytes = Convert.FromBase64String(foto.Foto);
                this.Foto = ImageSource.FromStream(() => new MemoryStream(bytes));

            }
            catch (Exception ex)
            {
                IsLoading = false;
                // This runs off the UI thread, so the alert is dispatched to the main thread.
                await Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok"));

            }
        }

        async Task CarregarAluno(string idaluno)
        {
            try
            {
                IsLoading = true;
                this.Aluno = await AlunosService.Obter(idaluno);
                // The photo is fetched only after the student has loaded, and IsLoading stays true
                // until both have finished.
                await CarregarFoto(idaluno);
                IsLoading = false;
            }
            catch (Exception ex)
            {
                IsLoading = false;
                await Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok"));
                // A failed load closes the page after the alert, since every action on it depends
                // on Aluno.
                await Device.InvokeOnMainThreadAsync(() => ((NavigationPage)Application.Current.MainPage).Navigation.PopAsync(true));
            }
        }

        void OnPropertyChanged(string NameProperty = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));

        async void Excluir()
        {
            // Until loading finishes Aluno is null, and a tap does nothing.
            if (Aluno != null)
            {
                try
                {
                    if (await Application.Current.MainPage.DisplayAlert("Confirmação", "Deseja excluir o cadastro deste aluno?", "Sim", "Não"))
                    {
                        Operacao = "Excluindo...";
                        IsLoading = true;
                        await AlunosService.Excluir(Aluno.Id);
                        // Subscribers to "Refresh" are notified before the success alert and the
                        // pop; IsLoading is cleared only after the page has been popped.
                        MessagingCenter.Send(this, "Refresh");                        
                        await Application.Current.MainPage.DisplayAlert("Aviso", "Cadastro excluido com sucesso", "Ok");
                        await ((NavigationPage)Application.Current.MainPage).Navigation.PopAsync(true);
                        IsLoading = false;
                    }
                }
                catch (Exception ex)
                {
                    IsLoading = false;
                    await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
                }
            }
        }

        async void Perfil()
        {
            if (Aluno != null)
            {
                // Se não pagou não pode acessar.
                if (!await ValidarPago()) return;

                try
                {
                    // The profile page receives the whole Aluno object, while the messages and
                    // attendance pages below receive only Aluno.Id.
                    await ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new PerfilView(Aluno));
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
                }
            }
        }

        async void Mensagens()
        {
            if (Aluno != null)
            {
                // Se não pagou não pode acessar.
                if (!await ValidarPago()) return;

                try
                {
                    await ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new MensagensView(Aluno.Id));
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
                }
            }
        }

        async void Frequencia()
        {
            if (Aluno != null)
            {
                // Se não pagou não pode acessar.
                if (!await ValidarPago()) return;

                try
                {
                    await ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new FrequenciaView(Aluno.Id));
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
                }
            }
        }


        /// <summary>
        /// Returns false and shows the long notice only when the student is unpaid and the local
        /// clock is past a fixed cutoff; a paid student, or any time up to the cutoff, passes. It
        /// dereferences Aluno, so every caller checks for null first.
        /// </summary>
        async Task<bool> ValidarPago()
        {
            if (!Aluno.Pago && DateTime.Now > new DateTime(2025, 3, 31))
            {
                string mensagem = "📢 Atenção! Período de Avaliação Encerrado\r\n\r\nO período de avaliação gratuita do Informa Escola chegou ao fim. 🚀\r\n\r\nPara continuar aproveitando os benefícios da plataforma, como acompanhamento escolar em tempo real, comunicação direta com a escola, carteirinha de estudante oficial com direito à meia-entrada e maior segurança para seu filho, entre em contato com a instituição de ensino.\r\n\r\n📞 Procure já a escola para mais informações e garanta o acesso contínuo ao serviço!\r\n\r\nNão fique de fora! A tecnologia está a favor da educação e da segurança dos alunos.\r\n\r\n💡 Sua participação faz a diferença!";
                await Application.Current.MainPage.DisplayAlert("Aviso", mensagem, "Ok");
                return false;
            }
            return true;
        }

        async void DNE()
        {
            if (Aluno != null)
            {
                // Se não pagou não pode acessar.
                if (!await ValidarPago()) return;

                try
                {
                    // The DNE page is built from the whole Aluno object.
                    await ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new DNEView(Aluno));
                }
                catch (Exception ex)
                {
                    await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
                }
            }
        }
        #endregion
    }
}
