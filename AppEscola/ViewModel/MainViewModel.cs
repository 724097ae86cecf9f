/*
 * Lists students with their photo thumbnails and routes taps to the student, add, refresh and
 * settings pages. Loading fetches students and thumbnails, inner-joins them on Id and projects
 * anonymous rows, which is why the collection and the selection are typed as object. Selecting a
 * row reads its Id by reflection, pushes the student page and clears the selection. "Refresh"
 * messages from the add and student view models trigger a reload. The refresh command first asks
 * for confirmation, updates the stored students through the service and then reloads.
 */
using App.Escola.Model;
using App.Escola.Service;
using App.Escola.View;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace App.Escola.ViewModel
{
    public class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the anonymous-type rows built in CarregarAlunos, so items can only be read through
        /// binding or reflection.
        /// </summary>
        private ObservableCollection<object> _alunos;
        public ObservableCollection<object> Alunos
        {
            get { return _alunos; }
            set
            {
                if (_alunos == value) return;

                _alunos = value;
                OnPropertyChanged();
            }
        }

        private bool _isLoading;
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                if (_isLoading == value) return;
                _isLoading = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Written through AlunoSelected; Show reads it to find the row to open.
        /// </summary>
        private object _alunoSelected;
        public object AlunoSelected
        {
            get
            {
                return null;
            }
            set
            {
                if (_alunoSelected == value) return;
                _alunoSelected = value;
                OnPropertyChanged();
                // Show runs after the change event. When Show resets the selection to null, this
                // setter runs again, raises another change, and Show returns at once on null.
                Show();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Command AddClicked
        {
            get
            {
                return new Command(Add);
            }
        }

        public Command RefreshClicked
        {
            get
            {
                return new Command(Refresh);
            }
        }

        public Command SettingClicked
        {
            get
            {
                return new Command(Setting);
            }
        }

        public MainViewModel()
        {
            Task.Run(() => CarregarAlunos());

            // Reloads whenever the add or student view model sends "Refresh"; the subscriber is
            // this instance.
            MessagingCenter.Subscribe<AlunoAddViewModel>(this, "Refresh", async (sender) =>
            {
                await CarregarAlunos();
            });

            MessagingCenter.Subscribe<AlunoViewModel>(this, "Refresh", async (sender) =>
            {
                await CarregarAlunos();
            });
        }

        private void OnPropertyChanged(string NameProperty = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        }

        public async Task CarregarAlunos()
        {
            try
            {
                IsLoading = true;

                List<Aluno> alunoslista = await AlunosService.Listar();
                List<FotoThumb> fotoslista = await FotosService.ListarThumb();

                // Join is an inner join: with students 1 and 2 and a thumbnail only for 2, only
                // student 2 is listed, and a student with two thumbnails would give two rows. The
                // name is the social name when it has non-space characters; otherwise it is the
                // registered name.
                var joined = alunoslista.Join(fotoslista,
                    aluno => aluno.Id,
                    foto => foto.Id,
                    (aluno, foto) => new
                    {
                        aluno.Id,
                        Nome = string.IsNullOrEmpty(aluno.NomeSocial?.Trim())?aluno.Nome:aluno.NomeSocial,
                        Instituicao = aluno.NomeInstituicao,
                        aluno.Turma,
                        foto.Foto
                    });

                Alunos = new ObservableCollection<object>(joined);

                IsLoading = false;
            }
            catch (Exception ex)
            {
                IsLoading = false;

                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
                });
            }
        }

        private async void Add(object obj)
        {
            try
            {
                await ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new AlunoAddView());
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
            }
        }

        private async void Refresh(object obj)
        {
            try
            {
                // Nothing happens when the user answers Não.
                if (await Application.Current.MainPage.DisplayAlert("Confirmação", $"Deseja atualizar os dados dos alunos cadastrados a partir da nuvem?", "Sim", "Não"))
                {
                    IsLoading = true;

                    // The update finishes before the reload, so the list shows the updated data.
                    // CarregarAlunos already clears IsLoading on success, so the later assignment
                    // changes nothing then.
                    await AlunosService.Atualizar();

                    await CarregarAlunos();

                    IsLoading = false;

                    await Application.Current.MainPage.DisplayAlert("Aviso", "Cadastro de alunos atualizado com sucesso.", "Ok");
                }
            }
            catch (Exception ex)
            {
                IsLoading = false;

                await Application.Current.MainPage.DisplayAlert("Aviso", ex.Message, "Ok");
            }
        }

        private void Setting(object obj)
        {
            ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new SettingView());
        }

        private void Show()
        {
            if (_alunoSelected == null) return;

            // Reads the Id property of the anonymous row by reflection; ToString gives the string
            // the student page takes.
            string id = _alunoSelected.GetType().GetProperty("Id").GetValue(_alunoSelected, null).ToString();

            if (!string.IsNullOrWhiteSpace(id))
            {
                ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new AlunoView(id));

                // Clearing the selection lets the same row be tapped again; the setter re-enters
                // Show, which stops on null.
                AlunoSelected = null;
            }
        }
    }
}
