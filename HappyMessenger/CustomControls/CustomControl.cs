/*
 * Subclasses Xamarin.Forms Editor, Entry, Picker and ContentPage, and adds an attached string
 * property. Of the subclasses, only the editor adds behaviour: after each text change it asks
 * layout to measure it again, except on iOS. The other three have empty constructors and act like
 * their base controls. TagSetter holds a "Tag" string that any BindableObject can carry, read and
 * written through static GetTag and SetTag.
 */
using Xamarin.Forms;

namespace HappyMessenger.CustomControls
{
    public class CustomEditor : Editor
    {
        #region fields
        #endregion

        #region properties
        #endregion

        #region constructor
        public CustomEditor()
        {
            // Runs on every text change, so the editor's size request is recomputed as its content
            // grows or shrinks.
            this.TextChanged += delegate
            {
                // On iOS the measure is left alone and only the text changes.
                if (Device.RuntimePlatform != Device.iOS)
                    this.InvalidateMeasure();
            };
        }
        #endregion

        #region methods
        #endregion

        #region private methods
        #endregion

        #region respond to events
        #endregion
    }

    public class CustomEntry : Entry
    {
        #region fields
        #endregion

        #region properties
        #endregion

        #region constructor
        public CustomEntry()
        {
        }
        #endregion

        #region methods
        #endregion

        #region private methods
        #endregion

        #region respond to events
        #endregion
    }

    public class CustomPicker : Picker
    {
        #region fields
        #endregion

        #region properties
        #endregion

        #region constructor
        public CustomPicker()
        {
        }
        #endregion

        #region methods
        #endregion

        #region private methods
        #endregion

        #region respond to events
        #endregion
    }

    public class MessagePage : ContentPage
    {
        #region fields
        #endregion

        #region properties
        #endregion

        #region constructor
        public MessagePage()
        {
        }
        #endregion

        #region methods
        #endregion

        #region private methods
        #endregion

        #region respond to events
        #endregion
    }

    public class TagSetter
    {
        /// <summary>
        /// Attached property owned by TagSetter, null by default and two-way by default, with no
        /// validation or change callbacks.
        /// </summary>
        public static readonly BindableProperty TagProperty =
          BindableProperty.Create("Tag", typeof(string), typeof(TagSetter), default(string), BindingMode.TwoWay, null, null, null);

        public static string GetTag(BindableObject bindable)
        {
            // Returns null when no tag has been set.
            return (string)bindable.GetValue(TagProperty);
        }

        public static void SetTag(BindableObject bindable, string value)
        {
            bindable.SetValue(TagProperty, value);
        }
    }
}
