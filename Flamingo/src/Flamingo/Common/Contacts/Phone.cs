/*
 * Value holder for one number: the E164 string used as the lookup key, the text shown to the user
 * and its label.
 */
namespace Flamingo.Common.Contacts
{
    public class Phone
    {
        public Phone(string e164, string display, string label)
        {
            E164 = e164;
            DisplayNumber = display;
            Label = label;
        }

        public string E164 { get; private set; }

        public string DisplayNumber { get; private set; }

        public string Label { get; private set; }
    }
}
