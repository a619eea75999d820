/*
 * Shared helpers: phone numbers normalised to digits with the 90 country prefix, Turkish relative
 * dates for list rows, and task due text and lateness. Also conversion of name-value pairs to JSON
 * and removal of duplicate phone lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HappyMessengerLibrary.Models;
using HappyMessengerLibrary.Models.BindingModels;
using Newtonsoft.Json.Linq;

namespace HappyMessengerLibrary.Utils
{
    public static class Util
    {
        /// <summary>
        /// Indexed by DayOfWeek, which counts from Sunday = 0, so the list must start with Sunday.
        /// </summary>
        static readonly string[] days = { "Pazar", "Pazartesi", "Salı", "Çarşamba", "Perşembe", "Cuma", "Cumartesi" };

        /// <summary>
        /// Keeps digits only, strips an international 00 or a leading 0, then prefixes 90 when
        /// exactly ten digits remain. "+90 532 123 45 67" stays 905321234567 (twelve digits);
        /// "0532…" becomes 5321234567, then 905321234567. Null becomes an empty string.
        /// </summary>
        public static string GetCorrectPhoneFormat(string phoneNumber)
        {
            string digits = new string((phoneNumber ?? "").Where(c => c >= '0' && c <= '9').ToArray());
            if (digits.StartsWith("00"))
                digits = digits.Substring(2);
            else if (digits.StartsWith("0"))
                digits = digits.Substring(1);
            return digits.Length == 10 ? "90" + digits : digits;
        }

        public static string FormatListDate(DateTime date)
        {
            if (date.Date == DateTime.Today)
                return date.ToString("HH:mm");
            if (date.Date == DateTime.Today.AddDays(-1))
                return "Dün";
            // Two to six days ago show a weekday name; yesterday is caught above, and future or
            // older dates get the full date.
            if (date.Date > DateTime.Today.AddDays(-7) && date.Date < DateTime.Today)
                return days[(int)date.DayOfWeek];
            return date.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// Wrapped in an already completed task; no asynchronous work happens.
        /// </summary>
        public static Task<bool> IsLate(DateTime endDate, bool isCompleted)
        {
            return Task.FromResult(!isCompleted && endDate < DateTime.Now);
        }

        public static Task<string> GetDueString(DateTime startDate, DateTime endDate, bool isCompleted)
        {
            string result;
            // Order matters: completed first, then overdue, then not yet started, else the end
            // date. For example, a running task ending tomorrow gives "Bitiş: " with that date.
            if (isCompleted)
                result = "Tamamlandı";
            else if (endDate < DateTime.Now)
                result = "Süresi doldu: " + endDate.ToString("dd.MM.yyyy HH:mm");
            else if (startDate > DateTime.Now)
                result = "Başlangıç: " + startDate.ToString("dd.MM.yyyy HH:mm");
            else
                result = "Bitiş: " + endDate.ToString("dd.MM.yyyy HH:mm");
            return Task.FromResult(result);
        }
    }

    public class Parameter2Json
    {
        public JObject ConvertData(List<RequestParameters> parameters)
        {
            JObject result = new JObject();
            // A repeated Name keeps its last value.
            foreach (var parameter in parameters)
                result[parameter.Name] = parameter.Value;
            return result;
        }
    }

    public static class PhoneLookupExtensions
    {
        public static IEnumerable<PhoneLookupModel> EliminatePhoneNumbers(this IEnumerable<PhoneLookupModel> source)
        {
            // Drops entries without a number and keeps the first entry for each number, in source
            // order.
            return source.Where(x => !string.IsNullOrEmpty(x.PhoneNumber)).GroupBy(x => x.PhoneNumber).Select(x => x.First());
        }
    }
}
