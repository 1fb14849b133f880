using IDEA.Databases.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace IDEA.Databases.Models;

/// <summary>
/// The behaviour settings of a context, acting on its change tracker.
/// </summary>
public class DbConfigurationManager(DbContext context) : IDbConfigurationManager
{
    public bool LazyLoadingEnabled
    {
        get => context.ChangeTracker.LazyLoadingEnabled;
        set => context.ChangeTracker.LazyLoadingEnabled = value;
    }

    public bool AutoDetectChangesEnabled
    {
        get => context.ChangeTracker.AutoDetectChangesEnabled;
        set => context.ChangeTracker.AutoDetectChangesEnabled = value;
    }

    // EF Core has no counterpart of these two (it validates nothing on save, and whether it creates proxies is
    // fixed when the context's options are built): their values are only kept.
    public bool ValidateOnSaveEnabled { get; set; }

    public bool ProxyCreationEnabled { get; set; }
}
