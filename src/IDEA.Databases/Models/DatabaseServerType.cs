namespace IDEA.Databases.Models;

/// <summary>
/// The kind of database server a context configures itself for.
/// </summary>
public enum DatabaseServerType
{
    MySQL
}
