/*
 * Two value converters turn a sequence of OggettoMessaggio into preview text for its last message.
 * One gives the message text, shortened when long, and the other gives its Data timestamp as
 * weekday and time. Both return an empty string for null input, input that is not such a sequence,
 * or an empty one. Neither converts back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelnoNix.Oggetti;

namespace SelnoNix.Messaggistica.Celle
{
    class ConverterUltimoElemento : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IEnumerable<OggettoMessaggio> list = value as IEnumerable<OggettoMessaggio>;

            if (list != null && list.Any() && list.Last().Testo != null)
            {
                // Texts over 27 characters become their first 24 characters plus "...". A
                // 30-character text therefore shows as 24 + 3 = 27 characters, and texts of 27 or
                // fewer pass unchanged, so no preview exceeds 27 characters.
                if (list.Last().Testo.Length > 27)
                {
                    return list.LastOrDefault<OggettoMessaggio>().Testo.Substring(0, 24) + "...";
                }
                else
                {
                    return list.LastOrDefault<OggettoMessaggio>().Testo;
                }
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    class ConverterUltimoElementoData : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IEnumerable<OggettoMessaggio> list = value as IEnumerable<OggettoMessaggio>;

            if (list != null && list.Any())
            {
                // Data is read as a Unix timestamp. "ddd HH:mm" gives an abbreviated day name and
                // a 24-hour time, formatted with the current culture rather than the culture
                // argument.
                return Utility.DateTimeConverter.UnixTimeStampToDateTime(list.LastOrDefault<OggettoMessaggio>().Data).ToString("ddd HH:mm");
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
