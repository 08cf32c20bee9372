/*
 * Reads the header text of an SMI caption file into a title and a list of language classes using
 * two case-insensitive regular expressions. Parse creates a new header and fills Title from the
 * first TITLE element. It then builds the class list from every style rule that carries a Name
 * entry followed by a lang entry. Callers look a class up by its user-selectable name, or list all
 * such names for a picker.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;

namespace AllShare.Media.CaptionParser.SmiParser
{
    class SmiHeader
    {
        public string Title { get; private set; }

        List<SmiLanguageClass> languageClasses = new List<SmiLanguageClass>();
        public List<SmiLanguageClass> LanguageClasses
        {
            get
            {
                return languageClasses;
            }
        }

        /// <summary>
        /// Builds a new list on each read, in the order the classes were found in the header.
        /// </summary>
        public List<string> UserSelectableNames
        {
            get
            {
                return languageClasses.Select(lang => lang.UserSelectableName).ToList();
            }
        }

        public SmiHeader() { }


        /// <summary>
        /// Compares with case-sensitive string.Equals, so "korean" does not find "Korean". The
        /// first matching class is returned if names repeat, and null if none match.
        /// </summary>
        public SmiLanguageClass GetSmiLanguageClass(string userSelectableName)
        {
            foreach (var languageClass in this.languageClasses)
                if (languageClass.UserSelectableName.Equals(userSelectableName))
                {
                    return languageClass;
                }

            return null;
        }

        public static SmiHeader Parse(string smiHeader)
        {
            SmiHeader header = new SmiHeader();
            header.Title = GetTitle(smiHeader);
            header.languageClasses = ParseLanguageClass(smiHeader);

            return header;
        }

        /// <summary>
        /// Returns an empty string when no TITLE element matches. Trailing spaces inside the
        /// element are dropped but leading ones are kept, so "&lt;title&gt; Film &lt;/title&gt;"
        /// gives " Film".
        /// </summary>
        private static string GetTitle(string headerString)
        {
            string title = string.Empty;
            Regex expression =
                            new Regex("<\\s*TITLE\\s*>(?<title>.*?)\\s*</\\s*TITLE\\s*>",
                            RegexOptions.IgnoreCase);

            Match match = expression.Match(headerString);

            if (match.Success)
            {
                title = match.Groups["title"].Value;
            }
            return title;
        }

        private static List<SmiLanguageClass> ParseLanguageClass(string headerString)
        {
            // A rule matches only if it has a dot, a class name, and braces holding Name then
            // lang, each ended by a semicolon. For example, ".KRCC { Name: Korean; lang: ko-KR; }"
            // yields class KRCC, name Korean and language ko-KR. A rule whose lang comes before
            // Name is not matched.
            Regex expression = new Regex(@"\.\s*(?<classname>.*?)\s*{\s*Name\s*:\s*(?<name>.*?)\s*;\s*lang\s*:\s*(?<lang>.*?)\s*;.*?}",
                                        RegexOptions.IgnoreCase);

            if (expression.IsMatch(headerString))
            {
                List<SmiLanguageClass> languageClasses = new List<SmiLanguageClass>();
                var matches = expression.Matches(headerString);
                foreach (Match match in matches)
                {
                    var className = match.Groups["classname"].Value;
                    var userSelectableName = match.Groups["name"].Value;
                    var language = match.Groups["lang"].Value;

                    languageClasses.Add(new SmiLanguageClass(className, userSelectableName, language));
                }

                return languageClasses;
            }
            else
            {
                // Returns an empty list rather than null, so LanguageClasses and
                // UserSelectableNames stay usable when the header has no classes.
                return new List<SmiLanguageClass>();
            }
        }
    }
}
