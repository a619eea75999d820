/*
 * One-way XAML converters that turn message and list fields into display values: visibility flags,
 * date text and a delivery-status icon. ConvertBack throws NotSupportedException in each.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace HappyMessenger.CustomControls
{
    public class NullCheckConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string values, null, empty and whitespace all give false.
            return !string.IsNullOrWhiteSpace(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class MessageDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
                return "";
            // Today's messages show only the time, e.g. 14:05; any other day shows date and time,
            // e.g. 03.02.2021 14:05. Non-DateTime input gives an empty string.
            return date.Date == DateTime.Today ? date.ToString("HH:mm") : date.ToString("dd.MM.yyyy HH:mm");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class ReadedShowHideConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True only for a boxed int equal to Constants.ISNOTGROUP (0); null or any other type
            // gives false.
            return value is int isGroup && isGroup == 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class StatusEmojiConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-int values count as status 0. Status 2 shows read.png, 1 shows delivered.png,
            // and 0 or any other number shows sent.png.
            switch (value is int status ? status : 0)
            {
                case 2:
                    return ImageSource.FromFile("read.png");
                case 1:
                    return ImageSource.FromFile("delivered.png");
                default:
                    return ImageSource.FromFile("sent.png");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class IsGroupBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True only for a boxed int equal to Constants.ISGROUP (1).
            return value is int isGroup && isGroup == 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
