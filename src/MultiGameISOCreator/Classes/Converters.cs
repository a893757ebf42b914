namespace MultiGameISOCreator.Classes
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Globalization;
    using System.Windows.Media.Imaging;
    using System.Windows.Interop;
    using System.Drawing;

    /// <summary>
    /// Defines a converter which converts the input value 
    /// from a string to a uri and returns it as an image.
    /// Great for converting a sites link to a banner into a displayable format for a WPF Image control
    /// </summary>
    public class StringToImageConverter : IValueConverter
    {
        /// <summary>
        /// Converts the current string to a displayable format
        /// usually done by a databinding
        /// </summary>
        /// <param name="value">The input value to the converter usually
        /// the source object</param>
        /// <param name="targetType">The target type which is normally a 
        /// image control&apos;s source</param>
        /// <param name="parameter">The parameter for the binding/converter</param>
        /// <param name="culture">The culture which the system is using at the moment</param>
        /// <returns>The input string converted into a BitmapFrame that can be used by an Image control</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws here, so the binding source must always supply a string.
            string source = value.ToString();
            // Create the uri.
            System.Uri uri = new System.Uri(source, System.UriKind.RelativeOrAbsolute);
            // The frame is loaded from the URI, which may be relative or absolute; a missing file
            // or an unsupported format throws during conversion.
            BitmapFrame frame = BitmapFrame.Create(uri);
            return frame;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class BitmapToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a Bitmap, null included, gives null so the Image simply shows
            // nothing.
            Bitmap bitmap = value as Bitmap;
            if (bitmap == null) return null;
            // GetHbitmap creates a new GDI bitmap on each call, and WPF copies the pixels into its
            // own BitmapSource, so the GDI bitmap is deleted once copied.
            IntPtr hBitmap = bitmap.GetHbitmap();
            BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            Win32.NativeMethods.DeleteObject(hBitmap);
            return bitmapSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Converter which converts the passed object to a boolean value. 
    /// If the passed object is null then false is returned.
    /// If the passed object is not null then true is returned.
    /// </summary>
    public class ObjectToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Convert the passed object to a boolean.
        /// </summary>
        /// <param name="value">Object to convert.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>False if the object is null, otherwise true.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Typically bound to IsEnabled so a control is only active once a selection exists.
            return value != null;
        }

        /// <summary>
        /// Convert back is not supported, a NotImplementedException will be thrown.
        /// </summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Does not return.</returns>
        /// <exception cref="NotImplementedException">
        /// Convert back is not supported, a NotImplementedException will be thrown.
        /// </exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
