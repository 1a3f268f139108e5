/*
 * Binds radio-style choices to an ElementTheme. Convert reports whether the bound theme equals the
 * member named by the parameter. ConvertBack returns that named member.
 */
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml;
using System;

namespace AlriTra.Helpers
{
    public class EnumToBooleanConverter : IValueConverter
    {
        public EnumToBooleanConverter() { }

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            _ = targetType;
            _ = language;

            // A non-string parameter throws, and so does a value that is not a defined
            // ElementTheme. Enum.Parse matches names case-sensitively and throws for an unknown
            // name.
            return parameter is string s ? !Enum.IsDefined(typeof(ElementTheme), value)
                ? throw new ArgumentException("ExceptionEnumToBooleanConverterValueMustBeAnEnum")
                : Enum.Parse(typeof(ElementTheme), s).Equals(value) :
                throw new ArgumentException("ExceptionEnumToBooleanConverterParameterMustBeAnEnumName");
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            _ = targetType;
            _ = language;

            // The incoming value is ignored, so clearing the check still yields the parameter's
            // theme.
            return parameter is string s
                ? Enum.Parse(typeof(ElementTheme), s)
                : throw new ArgumentException("ExceptionEnumToBooleanConverterParameterMustBeAnEnumName");
        }
    }
}
