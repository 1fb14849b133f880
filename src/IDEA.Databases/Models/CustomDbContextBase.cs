using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace IDEA.Databases.Models;

/// <summary>
/// A context that configures itself from a connection setting when it is given no options, and that hands out
/// the ids of its registered entity types before they are saved.
/// </summary>
public abstract class CustomDbContextBase : DbContext
{
    private const string SettingsFileName = "appsettings.json";

    private readonly DatabaseServerType _serverType;
    private readonly string _migrationsAssembly;
    private readonly Dictionary<Type, int?> _storedIndexes = new();

    /// <param name="contextNamespace">The context's namespace, which names the assembly that holds its migrations.</param>
    protected CustomDbContextBase(DbContextOptions options, DatabaseServerType serverType, string contextNamespace) : base(options)
    {
        _serverType = serverType;
        _migrationsAssembly = contextNamespace;
    }

    /// <param name="contextNamespace">The context's namespace, which names the assembly that holds its migrations.</param>
    protected CustomDbContextBase(DatabaseServerType serverType, string contextNamespace)
    {
        _serverType = serverType;
        _migrationsAssembly = contextNamespace;
    }

    /// <summary>The name of the connection setting the context configures itself from.</summary>
    protected abstract string ConnSettingName { get; }

    /// <summary>
    /// Reads the connection string named <paramref name="name"/> from the settings file beside the program
    /// (section ConnectionStrings), where an environment variable ConnectionStrings__name overrides it.
    /// </summary>
    protected static string GetConnectionString(string name)
    {
        return new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory)
            .AddJsonFile(SettingsFileName, optional: true)
            .AddEnvironmentVariables()
            .Build()
            .GetConnectionString(name);
    }

    /// <summary>Registers the entity types whose ids <see cref="GetIndexValue{T}"/> hands out.</summary>
    protected void RegisterIndexTypes(IEnumerable<Type> indexTypes)
    {
        foreach (var indexType in indexTypes)
            _storedIndexes.TryAdd(indexType, null);
    }

    /// <summary>
    /// Gets the highest id of the registered type <typeparamref name="T"/>, stored or already added to this context,
    /// or, when <paramref name="isRequestingNewIndex"/>, the id one past it.
    /// </summary>
    protected int GetIndexValue<T>(bool isRequestingNewIndex) where T : class
    {
        if (!_storedIndexes.TryGetValue(typeof(T), out var storedIndex))
            throw new InvalidOperationException($"'{typeof(T).Name}' is not a registered index type.");

        var key = Model.FindEntityType(typeof(T))!.FindPrimaryKey()!.Properties.Single().Name;
        if (storedIndex == null)
            _storedIndexes[typeof(T)] = storedIndex = Set<T>().Max(entity => (int?)EF.Property<int>(entity, key)) ?? 0;
        var addedIndex = ChangeTracker.Entries<T>().Select(entry => (int)entry.Property(key).CurrentValue!).DefaultIfEmpty().Max();
        var index = Math.Max(storedIndex.Value, addedIndex);
        return isRequestingNewIndex ? index + 1 : index;
    }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        optionsBuilder.AddInterceptors(MariaDbMigrationLockInterceptor.Instance);
        if (optionsBuilder.IsConfigured)
            return;

        switch (_serverType)
        {
            case DatabaseServerType.MySQL:
                optionsBuilder.UseLazyLoadingProxies()
                    .UseMySQL(GetConnectionString(ConnSettingName), options => options.MigrationsAssembly(_migrationsAssembly));
                break;
            default:
                throw new NotSupportedException($"Database server type '{_serverType}' is not supported.");
        }
    }
}
