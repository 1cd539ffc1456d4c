using System;
using System.Globalization;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Dorriro.MobApp.SYROLIX.Views
{
    /// <summary>
    /// Binds a value of a JsonModel to an entry: shows it as text and stores the edited text back
    /// as a JSON value.
    /// </summary>
    public class JsonValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new JValue(value);
        }
    }
}
