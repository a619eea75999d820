/*
 * Sends a feedback message from a page: the send button checks that the input is not empty,
 * turning it red and alerting if it is, then passes the text to CommonController.SendFeedback. A
 * zero ReturnCode closes the page; any other code shows the response's DisplayMessage.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Models;

namespace HappyMessenger.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FeedbackView : ContentPage
	{
        public FeedbackView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates sendBtn.
            bindEvents();
        }
        void bindEvents()
        {
            sendBtn.Clicked += SendBtn_Clicked;
        }
        void SendBtn_Clicked(object sender, EventArgs e)
        {
            sendFeedback();
        }
        async void sendFeedback()
        {
            var errorCount = 0;
            var message = feedbackInput.Text;
            if (String.IsNullOrEmpty(message))
            {
                errorCount++;
                feedbackInput.BackgroundColor = Color.Red;
            }
            else
            {
                // Clears an earlier red mark once the user has typed something.
                feedbackInput.BackgroundColor = Color.Default;
            }
            if (errorCount > 0)
            {
                await DisplayAlert("Hata", "Lütfen formu doldurun.", "Tamam");
                return;
            }

            CommonController controller = new CommonController();
            ResponseModel response = controller.SendFeedback(message);
            if (response.ReturnCode == 0)
            {
                await DisplayAlert("", "Gönderildi! Geri bildiriminiz için teşşekkür ederiz.", "Tamam");
                // Runs only after the success alert is dismissed, because the alert is awaited
                // first.
                Navigation.RemovePage(this);
            }
            else
            {
                await DisplayAlert("Hata", response.DisplayMessage, "Tamam");
            }
        }
	}
}
