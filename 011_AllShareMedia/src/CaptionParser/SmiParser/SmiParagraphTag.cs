/*
 * Holds one name and value pair, set in the constructor and read-only afterwards.
 */
namespace AllShare.Media.CaptionParser.SmiParser
{
    class SmiParagraphTag
    {
        public string Name { get; private set; }
        public string Value { get; private set; }

        public SmiParagraphTag(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
    }
}
