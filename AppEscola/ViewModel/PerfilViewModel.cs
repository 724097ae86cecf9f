/*
 * Wraps one Aluno for display. The constructor formats Nascimento as "dd/MM/yyyy" text and sets a
 * visibility flag for each of NomeSocial, CPF, Email and Celular, and each setter raises
 * PropertyChanged only when the value actually changes.
 */
using App.Escola.Model;
using System;
using System.ComponentModel;

namespace App.Escola.ViewModel
{
    public class PerfilViewModel : INotifyPropertyChanged
    {

        private Aluno _aluno;
        public Aluno Aluno { get { return _aluno; } set { if (_aluno == value) { return; } _aluno = value; OnPropertyChanged(); } }

        private string _nascimento;
        public string Nascimento { get { return _nascimento; } set { if (_nascimento == value) { return; } _nascimento = value; OnPropertyChanged(); } }

        private bool _isNomeSocialVisible;
        public bool IsNomeSocialVisible { get { return _isNomeSocialVisible; } set { if (_isNomeSocialVisible == value) { return; } _isNomeSocialVisible = value; OnPropertyChanged(); } }

        private bool _isCPFVisible;
        public bool IsCPFVisible { get { return _isCPFVisible; } set { if (_isCPFVisible == value) { return; } _isCPFVisible = value; OnPropertyChanged(); } }

        private bool _isEmailVisible;
        public bool IsEmailVisible { get { return _isEmailVisible; } set { if (_isEmailVisible == value) { return; } _isEmailVisible = value; OnPropertyChanged(); } }

        private bool _isCelularVisible;
        public bool IsCelularVisible { get { return _isCelularVisible; } set { if (_isCelularVisible == value) { return; } _isCelularVisible = value; OnPropertyChanged(); } }



        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Everything is computed once here, so assigning Aluno later does not refresh Nascimento
        /// or the flags, and a null aluno throws. For example, 5 March 2010 gives "05/03/2010"
        /// under a culture whose date separator is "/".
        /// </summary>
        public PerfilViewModel(Aluno aluno)
        {
            Aluno = aluno;
            Nascimento = Aluno.Nascimento.ToString("dd/MM/yyyy");

            // A null or whitespace-only NomeSocial, CPF, Email or Celular hides its field.
            IsNomeSocialVisible = !string.IsNullOrEmpty(Aluno.NomeSocial?.Trim());
            IsCPFVisible = !string.IsNullOrEmpty(Aluno.CPF?.Trim());
            IsEmailVisible = !string.IsNullOrEmpty(Aluno.Email?.Trim());
            IsCelularVisible = !string.IsNullOrEmpty(Aluno.Celular?.Trim());
        }


        /// <summary>
        /// Setters call this with no argument, and the parameter has no CallerMemberName attribute,
        /// so every event carries a null name, which bindings read as all properties changed.
        /// </summary>
        private void OnPropertyChanged(string NameProperty = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameProperty));
        }



    }
}
