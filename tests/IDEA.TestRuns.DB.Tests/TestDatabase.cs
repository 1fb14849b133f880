/*
 * Shared setup for the database tests. The assembly attribute turns off test parallelisation, so
 * tests run one at a time against a single database. The collection fixture drops that database
 * and migrates it before the first test in the "Database" collection. TestDatabase supplies the
 * connection string, context options, unique names and builders for steps and runs.
 */
using IDEA.CommonModels.Interfaces;
using IDEA.CommonModels.TestRuns.Panel;
using IDEA.CommonModels.TestRuns.Transport;
using IDEA.TestRuns.DB;
using IDEA.TestRuns.Services;
using Microsoft.EntityFrameworkCore;
using MySql.Data.MySqlClient;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IDEA.TestRuns.DB.Tests;

/// <summary>Drops the database and migrates it once per test run.</summary>
public sealed class DatabaseFixture
{
    /// <summary>
    /// As a collection fixture, this is built once for all the classes in the "Database"
    /// collection.
    /// </summary>
    public DatabaseFixture()
    {
        TestDatabase.Drop();
        TestRunDatabaseService.ApplyPendingMigrations();
    }
}

[CollectionDefinition("Database")]
public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
{
}

/// <summary>The test executive's side: the setting TestRunDatabaseService, and its runs and steps.</summary>
internal static class TestDatabase
{
    /// <summary>
    /// The string is taken from a TestRunDatabaseService that configures itself, so the tests use
    /// the same database the service does.
    /// </summary>
    public static readonly string ConnectionString = ReadConnectionString();

    public static DbContextOptions Options => new DbContextOptionsBuilder<TestRunDbContext>().UseMySQL(ConnectionString).Options;

    public static void Drop()
    {
        // An empty Database connects to the server without selecting a database, because the
        // database to drop may not exist yet.
        using var connection = new MySqlConnection(new MySqlConnectionStringBuilder(ConnectionString) { Database = "" }.ConnectionString);
        connection.Open();
        using var command = new MySqlCommand("DROP DATABASE IF EXISTS `test-exec-results`", connection);
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Appends the first twelve hexadecimal characters of a new Guid to the prefix.
    /// </summary>
    public static string Unique(string prefix) => $"{prefix}-{Guid.NewGuid().ToString("N")[..12]}";

    public static TransportTesterDefinition NewTester(string name = null) =>
        new() { Name = name ?? Unique("Tester"), SerialNumber = Unique("SN"), ProductionLine = Unique("L") };

    /// <summary>
    /// Builds a step that passed on its first attempt, with a fixed start and the given children.
    /// </summary>
    public static PanelStep Step(string name, string method = null, string state = null, params PanelStep[] children) =>
        new() { StepName = name, MethodName = method, StateName = state, Passed = true, Attempts = 1, StartTime = new DateTime(2026, 1, 1), Children = children };

    /// <summary>A run whose step results are given by their root.</summary>
    public static Run NewRun(string script, string serial, DateTime start, bool passed = true, params PanelStep[] roots) =>
        new(script, serial, start, passed, roots.Length == 0 ? [Step("Root", children: Step("Child", "Measure", "On"))] : roots);

    /// <summary>
    /// The service is opened only to read its connection string and is then disposed.
    /// </summary>
    private static string ReadConnectionString()
    {
        using var service = new TestRunDatabaseService();
        return service.Database.GetConnectionString();
    }
}

/// <summary>
/// Nest is fixed at 1, and the run lasts one minute, which matches its 60-second duration.
/// </summary>
internal record Run(string ScriptName, string SerialCode, DateTime StartTime, bool Passed, IEnumerable<ITEStepResult> StepResults) : ITETestRun
{
    public int Nest => 1;
    public DateTime EndTime => StartTime.AddMinutes(1);
    public double DurationInSeconds => 60;
}
