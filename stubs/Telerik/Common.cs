// Stand-in for Telerik UI for Xamarin's Telerik.XamarinForms.Common: the new value of a changed value.
using System;

namespace Telerik.XamarinForms.Common
{
    public class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T newValue)
        {
            NewValue = newValue;
        }

        public T NewValue { get; }
    }
}
