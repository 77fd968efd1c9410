/*
 * Finds phone numbers in free text and splits each one into label, country code, area code, local
 * number and extension. PhoneNumberParser.Parse scans the input with a broad pattern, normalises
 * each hit's separators, and cuts off any extension. It then splits the rest with a stricter
 * pattern into ParsedPhoneNumber objects, dropping hits whose cleaned number is shorter than
 * AppConstants.MinPhoneNumberLength. ParsedPhoneNumber turns its parts back into a readable form
 * or an E.164-style string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace LandaTro.helpers
{
    public class ParsedPhoneNumber
    {
        public string Label { get; set; }          
        public string CountryCode { get; set; }    
        public string AreaCode { get; set; }       
        public string Number { get; set; }         
        public string Extension { get; set; }      

        /// <summary>
        /// Joins the parts that are present with spaces and wraps the area code in parentheses.
        /// E.g. CountryCode "+44", AreaCode "20", Number "7946 0958" and Extension "12" give "+44
        /// (20) 7946 0958 ext 12".
        /// </summary>
        public string FullNumber
        {
            get
            {
                var full = "";

                if (!string.IsNullOrEmpty(CountryCode))
                    full += CountryCode + " ";

                if (!string.IsNullOrEmpty(AreaCode))
                    full += "(" + AreaCode + ") ";

                if (!string.IsNullOrEmpty(Number))
                    full += Number;

                if (!string.IsNullOrEmpty(Extension))
                    full += " ext " + Extension;

                return full.Trim();
            }
        }

        /// <summary>
        /// Returns null without a Number. Otherwise the country code gets a leading + if it lacks
        /// one, and the area code and number are joined with separators removed; e.g. "44", "20"
        /// and "7946 0958" give "+442079460958".
        /// </summary>
        public string GetE164Number()
        {
            if (string.IsNullOrEmpty(Number))
                return null;

            var e164 = "";

            // ✅ Correct country code with "+" if missing
            if (!string.IsNullOrEmpty(CountryCode))
                e164 += CountryCode.StartsWith("+") ? CountryCode : "+" + CountryCode;
            else
                e164 += "+1"; // fallback to US if needed

            // ✅ Build the local part
            var localPart = "";
            if (!string.IsNullOrEmpty(AreaCode))
                localPart += AreaCode;

            localPart += Number;

            // ✅ Remove any spaces, dashes, etc.
            localPart = Regex.Replace(localPart, @"[\s\-\.\(\)]+", "");

            e164 += localPart;

            return e164;
        }




        public override string ToString()
        {
            return $"{Label ?? "Unknown"}: {FullNumber}";
        }
    }


    public static class PhoneNumberParser
    {
        /// <summary>
        /// The colon after a label is optional. The pattern is matched case-insensitively once it
        /// is inserted as the label group of the Parse pattern, so "tel:" counts as well as "Tel:".
        /// </summary>
        private static readonly string KnownLabelsPattern =
     @"(?:T|D|F|M|Mobile|Tel|Fax|Cell|Office|Whatsapp|WhatsApp|Phone|Ph|Direct|Support|Cel):?";


        public static List<ParsedPhoneNumber> Parse(string input)
        {
            var results = new List<ParsedPhoneNumber>();

            if (string.IsNullOrWhiteSpace(input))
                return results;

            // Built on each call. Doubled braces are the interpolated-string escape for regex
            // quantifiers. IgnorePatternWhitespace makes the layout spaces and # comments inert,
            // so real gaps must be matched with \s.
            var regex = new Regex(
                $@"(?<label>{KnownLabelsPattern})?\s*
                  (?<fullnumber>
                      (\+?\s?\d{{1,4}}[\s\-\.]?)?          # Country code
                      (\(?\d{{2,5}}\)?[\s\-\.]?)?           # Area code
                      \d{{3,4}}[\s\-\.]?\d{{3,4}}            # Local number
                      (\s*(ext\.?|x|Ext:)\s*\d{{1,5}})?     # Extension
                  )",
                RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);

            foreach (Match m in regex.Matches(input))
            {
                if (m.Success)
                {
                    // The label group yields an empty string when it did not take part; the colon
                    // is dropped so "Tel:" and "Tel" give the same label.
                    var rawLabel = m.Groups["label"]?.Value?.Replace(":", "")?.Trim();
                    var fullRaw = m.Groups["fullnumber"].Value.Trim();

                    // ✅ Normalize spaces first
                    fullRaw = Regex.Replace(fullRaw, @"[\-\.]+", " "); // dashes/dots → space
                    fullRaw = Regex.Replace(fullRaw, @"\s+", " ").Trim();

                    string extension = null;

                    // ✅ Extract extension
                    var extMatch = Regex.Match(fullRaw, @"(ext\.?|x|Ext:)\s*(\d+)", RegexOptions.IgnoreCase);
                    if (extMatch.Success)
                    {
                        extension = extMatch.Groups[2].Value.Trim();
                        // Everything from the extension marker on is cut, e.g. "555 123 4567 ext
                        // 12" leaves "555 123 4567" with extension "12".
                        fullRaw = fullRaw.Substring(0, extMatch.Index).Trim();
                    }

                    // ✅ Parse structure: country code + area code + number
                    string countryCode = null;
                    string areaCode = null;
                    string number = null;

                    // Only a "+" prefix counts as a country code here, even though the search
                    // pattern allows it without one; the first 2 to 5 digit group, with or without
                    // parentheses, is taken as the area code when a number of at least five characters,
                    // starting with a digit, follows it, so "555 1234" stays one local number.
                    var phoneParts = Regex.Match(fullRaw, @"^(?<cc>\+\d{1,4})?\s*(\(?(?>(?<area>\d{2,5}))\)?\s*(?=\d[\d\s]{4}))?(?<number>.+)$");
                    if (phoneParts.Success)
                    {
                        countryCode = phoneParts.Groups["cc"].Value.Trim();
                        areaCode = phoneParts.Groups["area"].Value.Trim();
                        number = phoneParts.Groups["number"].Value.Trim();
                    }

                    // ✅ Clean number
                    number = Regex.Replace(number, @"[^\d\s]", ""); // remove stray symbols
                    number = Regex.Replace(number, @"\s+", " "); // normalize spaces
                    number = number.Trim();

                    // ✅ Must have at least 5 (some do have only 5-6 digits) digits
                    if (!string.IsNullOrEmpty(number) && number.Length >= AppConstants.MinPhoneNumberLength)
                    {
                        // Blank parts become null so that FullNumber and GetE164Number skip them.
                        var phone = new ParsedPhoneNumber
                        {
                            Label = string.IsNullOrWhiteSpace(rawLabel) ? null : rawLabel,
                            CountryCode = string.IsNullOrWhiteSpace(countryCode) ? null : countryCode,
                            AreaCode = string.IsNullOrWhiteSpace(areaCode) ? null : areaCode,
                            Number = number,
                            Extension = extension
                        };

                        results.Add(phone);
                    }
                }
            }

            return results;
        }
    }
}
