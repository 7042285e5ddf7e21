/*
 * Small helpers: a random transaction id built on SHA-512, HTML highlighting in the shared colour,
 * rupee currency formatting, an email pattern check and the menu sort labels. Generatetxnid relies
 * on Generatehash512, while the other members stand alone.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Globalization;
using System.IO;

namespace IxvoMex.Utility 
{
    public static class UtilityMethods
    { 
        public static string Generatetxnid() {
            byte[] randomBytes = new byte[16];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(randomBytes);
            }
            // Joins 16 random bytes as hyphenated hex (47 characters) with the local time, hashes
            // the result and keeps the first 20 of the 128 hex digits.
            string text = BitConverter.ToString(randomBytes) + DateTime.Now.ToString();
            var hashedString = Generatehash512(text);
            return hashedString.Substring(0, 20);
        }

        public static string Generatehash512(string text) { 
            byte[] message = Encoding.UTF8.GetBytes(text);

            byte[] hashValue;
            using SHA512Managed sha512 = new SHA512Managed();

            string hex = "";

            hashValue = sha512.ComputeHash(message);

            foreach (byte x in hashValue)
            {
                // Each byte becomes two lowercase hex digits, so the 64-byte hash yields 128
                // characters.
                hex += String.Format("{0:x2}", x);
            }

            return hex;
        }

        public static string GetStandOutTextHtml(this string text)
        {
            return string.Format("<font color='{0}'>{1}</font>", Constants.StandoutTextColor, text);
        }

        public static string GetFormattedAmount(this double amount)
        {
            // hi-IN gives the rupee sign and Indian digit grouping, so 1234567 formats as
            // ₹12,34,567.00.
            var cultureInfo = CultureInfo.CreateSpecificCulture("hi-IN");
            return amount.ToString("C", cultureInfo);
        }

        public static bool IsValidEmail(string email)
        {
            // Regex.IsMatch throws ArgumentNullException when email is null.
            return Regex.IsMatch(email,
                @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
        }

        public static string[] MenuSortingOptionList
        {
            get
            {
                // A new array is built on each read, so callers can change their copy without
                // affecting others.
                return new string[] { "Price: High to Low", "Price: Low to High", "Alphabetical", "Popularity", "Rating" };
            }
        }
    }
    }
