using System.IO;
using HappyMessengerLibrary.Utils;
using Xunit;

namespace HappyMessenger.Tests
{
    public class SignInTests
    {
        [Fact]
        public void FirstStartShowsTermsThenLogin()
        {
            using var server = new ServerStandIn();
            using var phone = server.Phone();
            // A fresh phone shows the terms first, and accepting them leads to the login screen.
            Assert.Contains("TermsView", phone.Screen);
            Assert.Contains("LoginView", phone.Do("tap acceptBtn"));
        }

        [Fact]
        public void LoginChecksPhoneAndNameThenSendsTheCode()
        {
            using var server = new ServerStandIn();
            using var phone = server.Phone();
            phone.Do("tap acceptBtn");
            phone.Do("type phoneTxt 555123");
            // A nine-digit number ("555123") fails the phone check before the name is looked at.
            Assert.Contains("Lütfen geçerli bir telefon numarası girin", phone.Do("tap loginBtn"));
            phone.Do("answer Tamam");
            phone.Do("answer Tamam");
            phone.Do("type phoneTxt 5551234567");
            Assert.Contains("Lütfen adınızı girin", phone.Do("tap loginBtn"));
            phone.Do("answer Tamam");
            phone.Do("type displayNameTxt Ali");
            Assert.Contains("SMSVerificationView", phone.Do("tap loginBtn"));
            // The server keeps the code it sent for each number, and that code must be exactly six
            // digits.
            Assert.Matches("^[0-9]{6}$", server.SmsCode("5551234567"));
        }

        [Fact]
        public void RightCodeSignsInAndTheNextStartOpensMainView()
        {
            using var server = new ServerStandIn();
            using var phone = server.Phone();
            phone.Do("tap acceptBtn");
            phone.Do("type phoneTxt 05551234567");
            phone.Do("type displayNameTxt Ali");
            phone.Do("tap loginBtn");
            Assert.Contains("Lütfen doğrulama kodunu girin!", phone.Do("tap validateBtn"));
            phone.Do("answer Tamam");
            phone.Do("type codeinput 1");
            Assert.Contains("Doğrulama kodu hatalı!", phone.Do("tap validateBtn"));
            phone.Do("answer Tamam");
            // The number was typed with a leading 0, yet the sent code is found under the
            // ten-digit form, and the profile below is stored under the 90-prefixed form.
            phone.Do("type codeinput " + server.SmsCode("5551234567"));
            Assert.Contains("MainView", phone.Do("tap validateBtn"));
            Assert.Equal("Ali", (string)server.Get("Profile/905551234567")["DisplayName"]);
            Assert.Contains("905551234567", File.ReadAllText(Path.Combine(phone.DataDir, "shared_prefs", "Profile.json")));

            // After the restart, the stored profile must take the phone straight to MainView
            // without showing the terms again.
            var screen = phone.Restart();
            Assert.Contains("MainView", screen);
            Assert.DoesNotContain("TermsView", screen);
        }

        [Theory]
        [InlineData("0555 123 45 67", "905551234567")]
        [InlineData("+90 555 123 45 67", "905551234567")]
        [InlineData("5551234567", "905551234567")]
        public void PhoneNumbersAreKeptInOneForm(string typed, string stored)
        {
            // The leading 0, the +90 and the spaces all give the same result: "0555 123 45 67" and
            // "+90 555 123 45 67" must both come out as "905551234567".
            Assert.Equal(stored, Util.GetCorrectPhoneFormat(typed));
        }
    }
}
