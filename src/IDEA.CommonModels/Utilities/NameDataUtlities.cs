namespace IDEA.CommonModels.Utilities;

public static class NameDataUtlities
{
    /// <summary>
    /// Gets <paramref name="name"/> if no taken name equals it (trimmed, ignoring case), else the first free
    /// variant "name (1)", "name (2)", ...
    /// </summary>
    public static string GetValidName(IEnumerable<string> takenNames, string name)
    {
        var taken = new HashSet<string>(takenNames.Where(n => n != null).Select(n => n.Trim()), StringComparer.OrdinalIgnoreCase);
        var validName = name.Trim();
        for (var i = 1; taken.Contains(validName); i++)
            validName = $"{name.Trim()} ({i})";
        return validName;
    }
}
