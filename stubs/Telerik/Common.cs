// Stand-in for Telerik UI for Xamarin's Telerik.XamarinForms.Common: the old/new value pair of a changed value.
using System;

namespace Telerik.XamarinForms.Common
{
    public class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T previousValue, T newValue)
        {
            PreviousValue = previousValue;
            NewValue = newValue;
        }

        public T PreviousValue { get; }
        public T NewValue { get; }
    }
}
