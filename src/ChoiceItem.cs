/// <summary>
/// Id is the value ChoiceDialog.Show returns, and Text labels its radio button.
/// </summary>
internal sealed class ChoiceItem
{
    public ChoiceItem(string id, string text)
    {
        Id = id;
        Text = text;
    }

    public string Id { get; private set; }

    public string Text { get; private set; }
}
