/*
 * Holds one language class from an SMI header: the class name, the name shown to users for
 * selection, and the lang value. These are set once and never change.
 */
namespace AllShare.Media.CaptionParser.SmiParser
{
    class SmiLanguageClass
    {
        public string ClassName { get; private set; }
        public string UserSelectableName { get; private set; }
        public string Language { get; private set; }

        public SmiLanguageClass(string className, string userSelectableName, string language)
        {
            this.ClassName = className;
            this.UserSelectableName = userSelectableName;
            this.Language = language;
        }
    }
}
