// Stand-in for Telerik UI for Xamarin's RadAutoComplete: suggests the items whose TextSearchPath value matches the text; chosen suggestions become tokens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public enum CompletionMode { StartsWith, Contains }

    public enum DisplayMode { Plain, Tokens }

    public class RadAutoComplete : View
    {
        public IEnumerable ItemsSource { get; set; }
        public ObservableCollection<object> Tokens { get; } = new ObservableCollection<object>();
        public string Text { get; set; }
        public string TextSearchPath { get; set; }
        public CompletionMode CompletionMode { get; set; }
        public DisplayMode DisplayMode { get; set; }
        public bool ShowSuggestionView { get; set; }
        public string Watermark { get; set; }
        public Color TextColor { get; set; }
        public string FontFamily { get; set; }

        // The items that match the text typed so far (all items when nothing is typed).
        public IList<object> FilteredItems
        {
            get
            {
                return (ItemsSource ?? new object[0]).Cast<object>().Where(item => string.IsNullOrEmpty(Text) ||
                    (CompletionMode == CompletionMode.Contains ? TextOf(item).IndexOf(Text, StringComparison.CurrentCultureIgnoreCase) >= 0
                        : TextOf(item).StartsWith(Text, StringComparison.CurrentCultureIgnoreCase))).ToList();
            }
        }

        // Choosing a suggestion: in Tokens mode it joins the tokens, otherwise its text fills the box.
        public int SelectedIndex
        {
            get { return -1; }
            set
            {
                var item = FilteredItems[value];
                if (DisplayMode == DisplayMode.Tokens)
                {
                    if (!Tokens.Contains(item))
                        Tokens.Add(item);
                    Text = null;
                }
                else
                    Text = TextOf(item);
            }
        }

        string TextOf(object item)
        {
            var property = TextSearchPath == null ? null : item.GetType().GetProperty(TextSearchPath);
            return (property == null ? item : property.GetValue(item))?.ToString() ?? "";
        }

        public override string ToString()
        {
            return "[" + string.Join(", ", Tokens.Select(TextOf)) + "] " + (Text ?? Watermark) + " | " + string.Join(", ", FilteredItems.Select(TextOf));
        }
    }
}
