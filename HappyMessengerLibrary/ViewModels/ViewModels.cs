/*
 * Keeps the collections that list pages bind to. ListViewModel holds the full collection and the
 * filtered one that is shown. Setting Filter rebuilds the filtered one, and both Filter and List
 * raise change events. ChatsViewModel replaces the in-memory search with one run by
 * MessagesController. The other classes only hold data: a message list, a fixed language table and
 * a calendar appointment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Models;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace HappyMessengerLibrary.ViewModels
{
    public class ListViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// all is the collection last assigned through List. list is what is shown, which is either
        /// that same collection or a new filtered copy of it.
        /// </summary>
        ObservableCollection<ListModel> all, list;
        string filter;

        public ObservableCollection<ListModel> List
        {
            get { return list; }
            // Assigning a collection clears the filter so all items show, but only List raises a
            // change, so a bound search box is not told that Filter became null.
            set { all = list = value; filter = null; Changed(nameof(List)); }
        }

        public string Filter
        {
            get { return filter; }
            set
            {
                filter = value;
                // Blank or whitespace text, or no collection yet, shows the full collection.
                // Otherwise the trimmed text is searched, so "  ali " searches for "ali".
                list = string.IsNullOrWhiteSpace(value) || all == null ? all : Search(value.Trim());
                Changed(nameof(Filter));
                Changed(nameof(List));
            }
        }

        protected virtual ObservableCollection<ListModel> Search(string text)
        {
            // An item matches when the text appears in its title, summary or phone number,
            // ignoring case by the current culture. Null fields are skipped. The result is a new
            // collection, so changes to it do not reach all.
            return new ObservableCollection<ListModel>(all.Where(x => new[] { x.Title, x.Summary, x.PhoneNumber }.Any(s => s != null && s.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0)));
        }

        void Changed(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class ContactsViewModel : ListViewModel { }

    public class CommonViewModel : ListViewModel { }

    public class ChatsViewModel : ListViewModel
    {
        protected override ObservableCollection<ListModel> Search(string text)
        {
            // Does not filter all at all and asks MessagesController for the matches instead.
            // Filter still calls this only after List has been given a collection.
            return new MessagesController().Search(text);
        }
    }

    public class MessagesViewModel
    {
        public ObservableCollection<MessagesModel> List { get; set; }
    }

    public class LanguageViewModel
    {
        /// <summary>
        /// Each instance gets its own list. The first entry's code is "auto" rather than a language
        /// code.
        /// </summary>
        public List<LanguageModel> Languages { get; } = new List<LanguageModel>
        {
            new LanguageModel { Code = "auto", Text = "Dili Algıla" },
            new LanguageModel { Code = "tr", Text = "Türkçe" },
            new LanguageModel { Code = "en", Text = "İngilizce" },
            new LanguageModel { Code = "de", Text = "Almanca" },
            new LanguageModel { Code = "fr", Text = "Fransızca" },
            new LanguageModel { Code = "es", Text = "İspanyolca" },
            new LanguageModel { Code = "it", Text = "İtalyanca" },
            new LanguageModel { Code = "ru", Text = "Rusça" },
            new LanguageModel { Code = "ar", Text = "Arapça" }
        };
    }

    /// <summary>
    /// Adds ID, Color and IsAllDay to the dates and title that the calendar reads.
    /// </summary>
    public class AppointmentsViewModel : IAppointment
    {
        public Guid ID { get; set; }
        public Color Color { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public bool IsAllDay { get; set; }
        public string Title { get; set; }
    }
}
