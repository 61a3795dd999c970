/*
 * Bundles an AppLanguage with its display label and flag bitmap, all set only through the
 * constructor.
 */
using System.Drawing;

internal sealed class LanguageItem
{
    public LanguageItem(AppLanguage language, string label, Bitmap flag)
    {
        Language = language;
        Label = label;
        Flag = flag;
    }

    public AppLanguage Language { get; private set; }

    public string Label { get; private set; }

    public Bitmap Flag { get; private set; }
}
