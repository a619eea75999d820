/*
 * Builds a translation screen where the user picks source and target languages, types or dictates
 * text, and shows the translated text and image with an option to hear it spoken. The constructor
 * fills both language pickers from one language list and wires the four buttons. Translation and
 * playback both read the pickers' selected LanguageModel codes. Playback reads back whatever text
 * the last translation wrote into the result label.
 */
using HappyMessengerLibrary.Controllers;
using HappyMessengerLibrary.Interfaces;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.ViewModels;
using System;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HappyMessenger.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TranslateView : ContentPage
	{
		public TranslateView ()
		{
			InitializeComponent ();

			// The platform is checked against the literal "Android", so only Android gets a
			// transparent input background with white text.
			if (Device.RuntimePlatform == "Android") 
			{
				this.translateInput.BackgroundColor = Color.Transparent;
				this.translateInput.TextColor = Color.White;
			}

            this.translateInput.Focus();

            bindEvents();

            loadLanguages();
		}

		private void bindEvents()
		{
			this.switchBtn.Clicked += SwitchBtn_Clicked;
			this.translateBtn.Clicked += TranslateBtn_Clicked;
			this.audioBtn.Clicked += AudioBtn_Clicked;
			this.speechBtn.Clicked += SpeechBtn_Clicked;
		}

		private void SwitchBtn_Clicked(object sender, EventArgs e)
		{
			// Both selections are read before either is set; assigning source first would lose its
			// original value and leave both pickers on the same language.
			object sourceItem = this.source.SelectedItem;
			object targetItem = this.target.SelectedItem;

			this.source.SelectedItem = targetItem;
			this.target.SelectedItem = sourceItem;
		}

		private void TranslateBtn_Clicked(object sender, EventArgs e)
		{
            translate ();
		}

		private void AudioBtn_Clicked(object sender, EventArgs e)
		{
			playTranslatedText ();
		}

		private async void SpeechBtn_Clicked (object sender, EventArgs e)
		{
            // On iOS only the alert is shown and the speech service is never called.
            if (Device.RuntimePlatform == Device.iOS)
            {
                await DisplayAlert("", "Konuşma bu telefonda desteklenmiyor.", "Tamam");
            }
            else
            {
                string selectedLang = ((LanguageModel)this.source.SelectedItem).Code;

                // A source code of "auto" is refused here with a prompt to pick a language,
                // because recognition is given the source code directly.
                if (selectedLang == "auto")
                {
                    await DisplayAlert("", "Lütfen dil seçiniz.", "Tamam");
                }
                else
                {
                    MultimediaModel speechModel = await DependencyService.Get<ISpeechToTextUtil>().Speech2Text(selectedLang);

                    // The recognized text arrives in FileName, and the input is only overwritten
                    // when both the result and that field are non-null.
                    if (speechModel != null && speechModel.FileName != null)
                    {
                        this.translateInput.Text = speechModel.FileName;
                    }
                }
            }
		}

		private void loadLanguages()
		{
			LanguageViewModel languageViewModel = new LanguageViewModel();

			this.source.ItemsSource = languageViewModel.Languages;
			this.target.ItemsSource = languageViewModel.Languages;

			// Source starts on the first entry and target on the second, so the two pickers begin
			// on different languages.
			this.source.SelectedIndex = 0;
			this.target.SelectedIndex = 1;		
		}

		private void translate()
		{
			// The audio button is revealed before the request, so it appears even if no result
			// text is set.
			this.audioBtn.IsVisible = true;

			TranslateController controller = new TranslateController ();

			string toTranslateLanguageCode = ((LanguageModel)this.source.SelectedItem).Code;
			string targetLanguageCode = ((LanguageModel)this.target.SelectedItem).Code;

			TranslateModel model = controller.GetTranslatedModel (this.translateInput.Text, toTranslateLanguageCode, targetLanguageCode);

			this.translateResult.Text = model.Text;
			this.translateResultImage.Source = model.Image;
		}

		private void playTranslatedText ()
		{
			string targetLanguageCode = ((LanguageModel)this.target.SelectedItem).Code;

			// Encoding keeps spaces and symbols intact in the query string, so "hi there" becomes
			// "hi+there".
			string text2Speech = WebUtility.UrlEncode (this.translateResult.Text);

			string url = HappyMessengerLibrary.Base.Constants.SERVER + "translate_tts?ie=UTF-8&q=" + text2Speech + "&tl=" + targetLanguageCode + "&client=tw-ob";

			DependencyService.Get<IMultimediaUtil> ().playAudio (url, false);
		}
	}
}
