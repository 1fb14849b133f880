namespace IDEA.Databases.Models;

/// <summary>
/// How a new entity is created: whether it is added to the context.
/// </summary>
public class DbAddConditions
{
    public bool AddToDbContext { get; set; } = true;

    public static DbAddConditions DefaultConditions => new();
}
