/*
 * Binding converter that turns a string URI into a BitmapImage for image bindings.
 */
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media.Imaging;

using System;

namespace EVE_UI_Hierarchy_Viewer {
    public class StringToImageConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, string language) {
            // A null value yields a null image source.
            if (value != null) {
                return new BitmapImage(new Uri(value as string));
            }

            return null;
        }

        /// <summary>
        /// Throws, so the converter only supports one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, string language) {
            throw new NotImplementedException();
        }
    }
}
