namespace App.Windows
{
    // Attribute indices of the dialog forms: each form's own name table, after FormWidget's 16.

    public enum HelpPanelAttribute
    {
        Reserved = 16,
    }

    public enum InfoDialogAttribute
    {
        Reserved = 16,
    }

    public enum MessageDialogAttribute
    {
        Reserved = 16,
    }

    public enum SkipPanelAttribute
    {
        Reserved = 16,
    }
}
