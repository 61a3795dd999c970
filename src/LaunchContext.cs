/*
 * Holds the selected option Id and a per-launch map of environment values.
 */
using System.Collections.Generic;

internal sealed class LaunchContext
{
    private readonly Dictionary<string, string> environmentValues = new Dictionary<string, string>();

    public LaunchContext(string optionId)
    {
        OptionId = optionId;
    }

    public string OptionId { get; private set; }

    /// <summary>
    /// Callers add entries in place, and the map itself is never replaced.
    /// </summary>
    public Dictionary<string, string> EnvironmentValues
    {
        get
        {
            return environmentValues;
        }
    }
}
