/*
 * Checks the migration path. On a dropped database exactly two migrations are pending, and
 * applying them leaves none. A separate test checks that the design-time factory connects with the
 * string it is given.
 */
using IDEA.TestRuns.DB.Services;
using IDEA.TestRuns.Services;
using Microsoft.EntityFrameworkCore;

namespace IDEA.TestRuns.DB.Tests;

[Collection("Database")]
public class MigrationTests
{
    [Fact]
    public void ApplyPendingMigrations_OnAnEmptyServer_AppliesBothMigrations()
    {
        // Dropping the database that the collection fixture built makes the count start from
        // nothing. Applying the migrations afterwards leaves the database migrated again for later
        // tests.
        TestDatabase.Drop();
        Assert.Equal(2, TestRunDatabaseService.GetPendingMigrationsCount());

        TestRunDatabaseService.ApplyPendingMigrations();

        Assert.Equal(0, TestRunDatabaseService.GetPendingMigrationsCount());
        using var service = new TestRunDatabaseService();
        Assert.Equal(["20220607220316_FirstMigration", "20261120225856_PanelResultPersistence"], service.Database.GetAppliedMigrations());
    }

    [Fact]
    public void DesignTimeFactory_ConnectsWithTheStringItIsGiven_AndRefusesNone()
    {
        var factory = new DesignTimeTestExecServerDbContext();

        using var context = factory.CreateDbContext([TestDatabase.ConnectionString]);

        Assert.Empty(context.Database.GetPendingMigrations());
        // An empty argument array is refused with ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => factory.CreateDbContext([]));
    }
}
