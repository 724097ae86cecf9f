/*
 * Turns a base64 text value into a Xamarin.Forms ImageSource for one-way bindings. A null value
 * gives no image, and converting back is refused.
 */
using Xamarin.Forms;
using System;
using System.Globalization;
using System.IO;
using App.Escola.Model;

namespace App.Escola.Class
{
    public class ConverterBase64ImageSource : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var base64 = (string)value;

            if (base64 == null) return null;

            var imageBytes = System.Convert.FromBase64String(base64);
            // Each call of the factory opens a fresh stream over the same decoded bytes, so the
            // image can be read again.
            return ImageSource.FromStream(() => new MemoryStream(imageBytes));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
			throw new NotSupportedException();
        }
    }
}
