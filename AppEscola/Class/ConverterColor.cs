/*
 * Maps a status string to a color for bindings by substring match, tested in the order written:
 * "NÃO REGISTRADA" gives dark red, "NORMAL" or "ADIANTADA" dark green, "ATRASADA" or "FORA DO
 * HORÁRIO" dark orange, and anything else transparent. Null yields an empty string, and
 * ConvertBack returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace App.Escola.Class
{
    public class ConverterColor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
                return ((string)value).Contains("NÃO REGISTRADA") ? Color.DarkRed :
                    ((string)value).Contains("NORMAL") ? Color.DarkGreen :
                    ((string)value).Contains("ADIANTADA") ? Color.DarkGreen :
                    ((string)value).Contains("ATRASADA") ? Color.DarkOrange :
                    ((string)value).Contains("FORA DO HORÁRIO") ? Color.DarkOrange : Color.Transparent;
            else
                return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
