/*
 * Holds a text key and its translated string. Setting the key looks the translation up in
 * LocalizationCatalog, and FormatText rebuilds it from the key, the stored FormatArgs and the
 * call's arguments. When the text changes through SetKey, the Text setter or FormatText, the
 * attached PageModule's form is marked dirty with flag 32768. ClearReferences, ClearText, CopyFrom
 * and the constructor change fields without marking anything.
 */
namespace App.Widgets
{
    public class LocalizedText
    {
        protected string Key;
        protected string Translated;
        protected Hierarchy.FormatSpec FormatArgs;
        protected PageModule HostWindow;

        public string GetKey()
        {
            return Key;
        }

        public void SetKey(string key)
        {
            // A null key is ignored and key and translation stay as they were; an empty key is
            // still looked up.
            if (key != null)
            {
                Key = key;
                Translated = Hierarchy.LocalizationCatalog.Instance.LookupText(Key);
                if (HostWindow != null && HostWindow.Form != null)
                {
                    HostWindow.Form.MarkDirty(32768u);
                }
            }
        }

        public string Text
        { 
            get { return Translated; }
            set
            {
                // A null value is ignored. This setter replaces the shown text but not Key, so
                // ToString and FormatText still work from the old key.
                if (value != null)
                {
                    Translated = value;
                    if (HostWindow != null && HostWindow.Form != null)
                    {
                        HostWindow.Form.MarkDirty(32768u);
                    }
                }
            }
        }
 
        public Hierarchy.FormatSpec GetFormatArgs()
        {
            return FormatArgs;
        }

        public void SetFormatArgs(Hierarchy.FormatSpec formatArgs)
        {
            FormatArgs = formatArgs;
        }

        public PageModule Module
        {
            set
            {
                HostWindow = value;
            }
            get
            {
                return HostWindow;
            }
        }

        public override string ToString()
        {
            return Key;
        }

        public void ResetAll()
        {
            // Clearing references first and then text leaves Key and Translated as empty strings,
            // not null, while FormatArgs and HostWindow stay null.
            ClearReferences();
            ClearText();
        }

        public void ClearReferences()
        {
            FormatArgs = null;
            HostWindow = null;
            Translated = null;
            Key = null;
        }

        public void ClearText()
        {
            Translated = string.Empty;
            Key = string.Empty;
        }

        public LocalizedText CopyFrom(LocalizedText other)
        {
            // Copies the text, key and format arguments but not HostWindow, and marks nothing
            // dirty; a null other throws.
            Translated = other.Text;
            Key = other.GetKey();
            FormatArgs = other.GetFormatArgs();
            return this;
        }

        public void FormatText(params object[] theArgs)
        {
            Translated = Hierarchy.LocalizationCatalog.Instance.TranslateText(Key, FormatArgs, theArgs);
            if (HostWindow != null && HostWindow.Form != null)
            {
                HostWindow.Form.MarkDirty(32768u);
            }
        }

        public LocalizedText()
            : base()
        {
            Key = string.Empty;
            Translated = string.Empty;
        }
    }
}
