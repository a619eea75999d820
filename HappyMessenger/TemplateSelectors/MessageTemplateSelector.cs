/*
 * Chooses meTemplate for messages whose From equals the user's phone number constant, and
 * opTemplate for all others.
 */
using Xamarin.Forms;
using HappyMessengerLibrary.Models;

namespace HappyMessenger.TemplateSelectors
{
    public class MessageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate opTemplate { get; set; }

        public DataTemplate meTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast throws if an item is not a MessagesModel.
            if (((MessagesModel)item).From == HappyMessengerLibrary.Base.Constants.USERPHONENUMBER)
            {
                return meTemplate;
            }

			return opTemplate;
        }
    }
}
