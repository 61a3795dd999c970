/// <summary>
/// Option entry whose ToString joins Id and Name, so Id "5" and Name "Disk check (CHKDSK)" render
/// as "5. Disk check (CHKDSK)".
/// </summary>
internal sealed class ScriptOption
{
    public ScriptOption(string id, string name)
    {
        Id = id;
        Name = name;
    }

    public string Id { get; private set; }

    public string Name { get; private set; }

    public override string ToString()
    {
        return Id + ". " + Name;
    }
}
