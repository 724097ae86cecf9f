/*
 * Unit tests for the ID parser and the field validators used by the forms, and for the colour
 * converter used by the attendance list. They need no running app and call the rule classes
 * directly. Each validator returns an empty string when input passes, or a message naming the
 * field when it fails; the tests check the boundary values on both sides.
 */
using App.Escola.Class;
using System.Globalization;
using Xamarin.Forms;
using Xunit;

namespace App.Escola.Tests
{
    /// <summary>The validation and conversion rules the forms and lists rest on.</summary>
    public class RulesTests
    {
        [Fact]
        public void IDAlunoReadsYearSchoolSequenceAndCheckDigit()
        {
            // The expected parts of a valid ID are checked one by one, and IdHex must give back
            // the input unchanged.
            var id = new IDAluno("37B148AAEB6A");

            Assert.Equal(2026, id.AnoLetivo);
            Assert.Equal("12345679", id.IdEscola);
            Assert.Equal("61234567900010", id.IdInt);
            Assert.Equal("0001", id.Sequencial);
            Assert.Equal("0", id.DV);
            Assert.Equal("37B148AAEB6A", id.IdHex);

            // Both a non-hex string and a too-short one leave IdHex empty and IdEscola null.
            foreach (var invalid in new[] { new IDAluno("XYZ"), new IDAluno("1F") })
            {
                Assert.Equal(string.Empty, invalid.IdHex);
                Assert.Null(invalid.IdEscola);
            }
        }

        [Fact]
        public void IDAlunoValidarChecksBothCheckDigits()
        {
            Assert.True(IDAluno.Validar("37B148AAEB6A"));
            Assert.True(IDAluno.Validar("3D87FFD1834C"));
            // Null, non-hex and short input are rejected rather than throwing.
            Assert.False(IDAluno.Validar(null));
            Assert.False(IDAluno.Validar("not-hex"));
            Assert.False(IDAluno.Validar("FFFF"));
            // the whole ID's check digit is wrong
            Assert.False(IDAluno.Validar("37B148AAEB6B"));
            // the whole ID's check digit is right, but the school's is not
            Assert.False(IDAluno.Validar("37B148A964D0"));
        }

        [Fact]
        public void IsNameValidNeedsFiveToHundredLettersSpacesOrDots()
        {
            // The length limits are 5 and 100: 3 and 101 characters fail, and a digit is refused.
            // Accented letters, spaces and a dot pass.
            Assert.Equal("Preencha o Nome.", IsNameValid.Check("", "Nome"));
            Assert.Equal("Nome deve conter entre 5 e 100 caracteres.", IsNameValid.Check("Ana", "Nome"));
            Assert.Equal("Nome deve conter entre 5 e 100 caracteres.", IsNameValid.Check(new string('a', 101), "Nome"));
            Assert.Equal("Nome inválido, não use números ou caracteres especiais.", IsNameValid.Check("Ana Maria 2", "Nome"));
            Assert.Equal(string.Empty, IsNameValid.Check("JOSÉ DA CONCEIÇÃO Jr.", "Nome"));
        }

        [Fact]
        public void IsPhoneValidTakesTheMaskedNumberWithoutParentheses()
        {
            // Null and bare parentheses both count as empty.
            Assert.Equal("Preencha o Celular.", IsPhoneValid.Check(null, "Celular"));
            Assert.Equal("Preencha o Celular.", IsPhoneValid.Check("()", "Celular"));
            // Both an 11-digit and a 10-digit number in parentheses are accepted.
            Assert.Equal(string.Empty, IsPhoneValid.Check("(11)987654321", "Celular"));
            Assert.Equal(string.Empty, IsPhoneValid.Check("(21)32345678", "Celular"));
            // A hyphen, an area code starting with 0, and an 11-digit number starting with 1 after
            // the area code are all refused.
            Assert.Equal("Celular inválido, não use letras ou caracteres especiais.", IsPhoneValid.Check("(11)98765-4321", "Celular"));
            Assert.Equal("Celular inválido, não use letras ou caracteres especiais.", IsPhoneValid.Check("(01)987654321", "Celular"));
            Assert.Equal("Celular inválido, não use letras ou caracteres especiais.", IsPhoneValid.Check("(11)187654321", "Celular"));
        }

        [Fact]
        public void IsPasswordValidChecksPresenceAndLength()
        {
            // 5 and 51 characters fail, and 6 passes.
            Assert.Equal("Preencha a senha.", IsPasswordValid.Check(null));
            Assert.Equal("Senha inválida, use entre 6 e 50 caracteres.", IsPasswordValid.Check("abc12"));
            Assert.Equal("Senha inválida, use entre 6 e 50 caracteres.", IsPasswordValid.Check(new string('a', 51)));
            Assert.Equal(string.Empty, IsPasswordValid.Check("abcdef"));
        }

        [Fact]
        public void IsEmailValidAcceptsOnlyAnAddress()
        {
            Assert.Equal(string.Empty, IsEmailValid.Check("mae@escola.example"));
            // Empty and null input give the invalid message, not a fill-in prompt.
            Assert.Equal("Email inválido.", IsEmailValid.Check("mae.escola.example"));
            Assert.Equal("Email inválido.", IsEmailValid.Check(""));
            Assert.Equal("Email inválido.", IsEmailValid.Check(null));
        }

        [Fact]
        public void ConverterColorColoursTheAttendanceStatus()
        {
            var converter = new ConverterColor();
            // Calls the converter with Color as the target type and the invariant culture.
            object Convert(string value) => converter.Convert(value, typeof(Color), null, CultureInfo.InvariantCulture);

            Assert.Equal(Color.DarkRed, Convert("NÃO REGISTRADA"));
            Assert.Equal(Color.DarkGreen, Convert("NORMAL"));
            Assert.Equal(Color.DarkGreen, Convert("ADIANTADA"));
            Assert.Equal(Color.DarkOrange, Convert("ATRASADA"));
            Assert.Equal(Color.DarkOrange, Convert("FORA DO HORÁRIO"));
            // FALTA has no colour of its own.
            Assert.Equal(Color.Transparent, Convert("FALTA"));
            // Null gives back an empty string rather than a Color.
            Assert.Equal("", Convert(null));
        }
    }
}
