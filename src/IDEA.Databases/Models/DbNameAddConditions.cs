namespace IDEA.Databases.Models;

/// <summary>
/// How a new named entity is created: also whether a name already taken is changed to a free one.
/// </summary>
public class DbNameAddConditions : DbAddConditions
{
    public bool ValidateName { get; set; }

    public static new DbNameAddConditions DefaultConditions => new();
}
