/*
 * Per-event data for text-edit handlers; Reset clears Key, character and handled before every
 * reuse.
 */
using Input;

namespace App.Widgets
{
    public class TextEventArgs
    {
        public PointerEvent Key;
        public char character;
        public bool handled;

        public void Reset()
        {
            Key = 0;
            character = '\0';
            handled = false;
        }
    }
}
