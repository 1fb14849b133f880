namespace IDEA.Databases.Interfaces;

/// <summary>
/// The behaviour settings of a database context.
/// </summary>
public interface IDbConfigurationManager
{
    bool LazyLoadingEnabled { get; set; }
    bool AutoDetectChangesEnabled { get; set; }
    bool ValidateOnSaveEnabled { get; set; }
    bool ProxyCreationEnabled { get; set; }
}
