using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using PelnoDor.Models;

namespace PelnoDor.Views
{
    // Percorso di un'immagine (grafico, foto) -> anteprima. Se il file non si apre invia "FileNotFound"
    // con l'eccezione come Sender: gli editor dei punti (MeasurePointViewModel, MeasurePointCEMViewModel) la mostrano.
    public class ImagePathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = value as string;
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.DecodePixelWidth = 400;
                image.UriSource = new Uri(path);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception ex)
            {
                try
                {
                    Messenger.Default.Send(new NotificationMessage(ex, "FileNotFound"));
                }
                catch (Exception)
                {
                    // Un convertitore non deve far cadere il binding: l'anteprima resta vuota.
                }

                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    // Valore di un enum -> testo del suo attributo Description (es. MicroTesla -> "µT").
    public class EnumDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var e = value as Enum;
            return e == null ? value : e.EnumDescription();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    // Indice di un elemento (ItemsControl.AlternationIndex, da 0) -> numero del punto (da 1).
    public class PinNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int ? ((int)value + 1).ToString(culture) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
