/*
 * Defines two event-argument types. One carries a link's text and character range; the other
 * carries a character range together with a Protected flag.
 */
using System;
using System.Drawing;

namespace DORLAVIO.Ctrls
{
    public class LinkMouseEventArgs : EventArgs
    {
        private string linkText;
        private CharacterRange charRange;

        public LinkMouseEventArgs (string linkText, CharacterRange charRange)
        {
            this.linkText = linkText;
            this.charRange = charRange;
        }

        public string LinkText
        {
            get { return linkText; }
        }

        public CharacterRange CharRange
        {
            get { return charRange; }
        }
    }

    public class RichProtectedEventArgs : EventArgs
    {
        private bool _protected;
        private CharacterRange charRange;

        public RichProtectedEventArgs (int start, int length, bool protect)
        {
            // The start and length become the range; for example, (5, 3) covers characters 5 to 7.
            charRange = new CharacterRange (start, length);
            _protected = protect;
        }

        public CharacterRange CharRange
        {
            get { return charRange; }
        }

        public bool Protected
        {
            get { return _protected; }
            // This is the only setter in either type, so a handler can change the flag after
            // construction.
            set { _protected = value; }
        }
    }
}
