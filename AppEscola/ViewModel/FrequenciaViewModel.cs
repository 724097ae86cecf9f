/*
 * Shows one student's attendance records one month at a time. The constructor starts a background
 * load that first calls the year listing for the student and then loads the current month. Left
 * and Right move the month field within 1 to 12 and start a new month load. Each month load
 * remembers the month it asked for and drops its result if the selection has moved since.
 * Otherwise it replaces the list, the month title and the Min/Max flags. Failures are caught and
 * shown as an alert queued on the main thread.
 */
using App.Escola.Model;
using App.Escola.Service;
using App.Escola.View;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

namespace App.Escola.ViewModel
{
    public class FrequenciaViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Student identifier passed to every service call; set once in the constructor.
        /// </summary>
        private readonly string _idAluno;
        private ObservableCollection<Frequencia> _Frequencias;
        public ObservableCollection<Frequencia> Frequencias
        {
            get
            {
                return _Frequencias;
            }
            set
            {
                if (_Frequencias == value) return;
                _Frequencias = value;
                OnPropertyChanged();
            }
        }

        private string _Mes;
        public string Mes
        {
            get
            {
                return _Mes;
            }
            set
            {
                if (_Mes == value) return;
                _Mes = value;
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
        /// Selected month, 1 to 12, starting at the device's current month. Left and Right keep it
        /// in that range, and every month load reads it.
        /// </summary>
        private int _mes = DateTime.Now.Month;
        /// <summary>
        /// Min is false only in January and Max is false only in December, so the view can tell
        /// whether a move left or right is possible. Both are raised after each completed month
        /// load.
        /// </summary>
        public bool Min => (_mes != 1);
        public bool Max => (_mes != 12);

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A new Command is built each time this property is read.
        /// </summary>
        public Command LeftTapped
        {
            get
            {
                return new Command(Left);
            }
        }

        public Command RightTapped
        {
            get
            {
                return new Command(Right);
            }
        }

        public ICommand ShowTapped
        {
            get
            {
                return new Command<Frequencia>(Show);
            }
        }

        public FrequenciaViewModel(string idaluno)
        {
            _idAluno = idaluno;

            // Not awaited, so the constructor returns at once; the load's own try/catch reports
            // any error.
            Task.Run(() => CarregarFrequenciasAno());
        }

        private void OnPropertyChanged(string NameProperty = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        }

        /// <summary>
        /// Opens the photos page for the tapped record, and does nothing for a null parameter. The
        /// cast requires the main page to be a NavigationPage.
        /// </summary>
        private async void Show(Frequencia frequencia)
        {
            if (frequencia != null)
            {
                await ((NavigationPage)Application.Current.MainPage).Navigation.PushAsync(new FotosView(frequencia));
            }
        }

        public void Left()
        {
            // The guard stops at January, so _mes never drops below 1.
            if (_mes > 1)
            {
                _mes--;
                // Each tap starts its own load without waiting, so quick taps can run loads at the
                // same time; only the load of the month still selected sets the list.
                Task.Run(() => CarregarFrequencia());
            }
        }

        public void Right()
        {
            // The guard stops at December, so _mes never exceeds 12 and the default arm of the
            // month switch only ever sees 12.
            if (_mes < 12)
            {
                _mes++;
                Task.Run(() => CarregarFrequencia());
            }
        }

        public async Task CarregarFrequenciasAno()
        {
            try
            {
                IsLoading = true;
                // The result of the year listing is not kept here; only the month load that
                // follows sets the list.
                await new FrequenciaService().Listar(_idAluno);
                await CarregarFrequencia();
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

        public async Task CarregarFrequencia()
        {
            try
            {
                IsLoading = true;

                // The month is copied before the await. If a tap moves _mes from 3 to 4 while the
                // request for 3 is running, the check below sees 3 != 4 and returns without
                // touching the list.
                int mes = _mes;
                List<Frequencia> lista = await new FrequenciaService().Listar(_idAluno, mes);
                if (mes != _mes) return;

                Frequencias = new ObservableCollection<Frequencia>(lista);

                IsLoading = false;

                // Maps the loaded month to its title; 12 falls to the default arm.
                Mes = mes switch
                {
                    1 => "JANEIRO",
                    2 => "FEVEREIRO",
                    3 => "MARÇO",
                    4 => "ABRIL",
                    5 => "MAIO",
                    6 => "JUNHO",
                    7 => "JULHO",
                    8 => "AGOSTO",
                    9 => "SETEMBRO",
                    10 => "OUTUBRO",
                    11 => "NOVEMBRO",
                    _ => "DEZEMBRO",
                };
                OnPropertyChanged(nameof(Min));
                OnPropertyChanged(nameof(Max));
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
    }
}
