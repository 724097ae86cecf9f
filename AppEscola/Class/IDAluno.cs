/*
 * Reads a hexadecimal student identifier through its decimal digit string. The constructor slices
 * that string into fields, while the static Validar checks two check digits on the same form. The
 * constructor does not call Validar.
 */
using System;

namespace App.Escola.Class
{
    public class IDAluno
    {
        public int AnoLetivo { get; set; }
        public string IdHex { get; private set; } = string.Empty;
        public string IdEscola { get; private set; }
        public string IdInt { get; private set; }
        public string Sequencial { get; private set; }
        public string DV { get; private set; }

        public IDAluno(string id)
        {
            Obter(id);
        }

        private void Obter(string id)
        {
            // If the hex parse fails or gives fewer than 14 decimal digits, every property keeps its
            // default and IdHex stays empty.
            if (!ulong.TryParse(id, System.Globalization.NumberStyles.HexNumber, null, out ulong idint) || idint.ToString().Length < 14)
                return;

            // Decimal "31234567800057" gives AnoLetivo 2023, IdEscola "12345678", Sequencial
            // "0005" and DV "7".
            AnoLetivo = 2020 + Int32.Parse(idint.ToString().Substring(0, 1));
            IdEscola = idint.ToString().Substring(1, 8);
            IdInt = idint.ToString();
            IdHex = id;
            Sequencial = idint.ToString().Substring(9, 4);
            DV = idint.ToString().Substring(13, 1);
        }

        public static bool Validar(string idaluno)
        {
            if (string.IsNullOrEmpty(idaluno))
                return false;

            int j = 0, M = 2;
            string t;

            if (!ulong.TryParse(idaluno, System.Globalization.NumberStyles.HexNumber, null, out ulong id))
                return false;
            else
                t = id.ToString();

            if (t.Length < 14)
                return false;

            // Digits are weighted right to left from the second-last, with weights 2 to 9 then
            // back to 2. r = sum*10 % 11 must equal the check digit, and an r of 10 requires '0'.
            for (int i = (t.Length - 2); i >= 0; i--)
            {
                j += Int32.Parse(t.Substring(i, 1)) * M++;
                if (M > 9)
                    M = 2;
            }

            var r = j * 10 % 11;

            if (r < 10 && r.ToString() != t.Substring(13, 1))
                return false;

            if (r >= 10 && t.Substring(13, 1) != "0")
                return false;

            // The same scheme runs on the 8-digit school part. For "12345679", digits 1234567 sum
            // to 112, and 1120 % 11 = 9 matches the final 9.
            j = 0; M = 2;
            t = id.ToString().Substring(1, 8);

            for (int i = (t.Length - 2); i >= 0; i--)
            {
                j += Int32.Parse(t.Substring(i, 1)) * M++;
                if (M > 9)
                    M = 2;
            }

            r = j * 10 % 11;

            if (r < 10 && r.ToString() != t.Substring(7, 1))
                return false;

            if (r >= 10 && t.Substring(7, 1) != "0")
                return false;

            return true;
        }
    }
}
