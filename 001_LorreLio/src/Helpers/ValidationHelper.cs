/*
 * Simple format checks for user input, each returning true or false.
 */
using System.Text.RegularExpressions;

namespace LorreLio.Helpers
{
    public static class ValidationHelper
    {
        public static bool ValidEmail(this string email)
        {
            // Checks only that a dot and an at sign both appear somewhere, in any order, so
            // "a.b@c" passes.
            return email.Contains(".") && email.Contains("@");
        }

        public static bool ValidPassword(string password)
        {
            var digit = new Regex("[0-9]+");
            var uppercase = new Regex("[A-Z]+");
            var passLength = new Regex(".{8,}");

            // Requires a digit, an uppercase A–Z letter and at least eight characters; "Passw0rd"
            // passes.
            return digit.IsMatch(password) && uppercase.IsMatch(password) && passLength.IsMatch(password);
        }

        public static bool ValidPhone(string phone)
        {
            var regexPhoneNumber = new Regex(@"^(((\+44\s?\d{4}|\(?0\d{4}\)?)\s?\d{3}\s?\d{3})|((\+44\s?\d{3}|\(?0\d{3}\)?)\s?\d{3}\s?\d{4})|((\+44\s?\d{2}|\(?0\d{2}\)?)\s?\d{4}\s?\d{4}))(\s?\#(\d{4}|\d{3}))?$");
            // Anchored at both ends, so the whole string must match one of the three digit
            // groupings plus an optional #-extension of three or four digits.
            return regexPhoneNumber.IsMatch(phone);
        }

        public static bool ValidDrivingLicense(string license)
        {
            var digit = new Regex("^[0-9]+$");
            var letters = new Regex("^[a-zA-Z]+$");
            var licNumber = new Regex(@"\w{16}\b");

            // The 16-character check runs first and short-circuits, so the Substring calls only
            // run on strings long enough for them. Example: "ABCDE123456FG789" passes: five
            // letters, six digits, then two letters at index 11.
            return licNumber.IsMatch(license) && letters.IsMatch(license.Substring(0, 5)) && letters.IsMatch(license.Substring(11, 2)) && digit.IsMatch(license.Substring(5, 6));
        }
    }
}
