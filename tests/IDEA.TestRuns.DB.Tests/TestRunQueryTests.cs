/*
 * Writes four runs once for the whole class through the RecordedRuns fixture, then checks the
 * service's run queries, response mapping, per-unit history, latest-run lookups and lazy-loaded
 * context against them. Query opens its own service per call and hands its results to Days, which
 * reduces them to the sorted day numbers of their start times, so most assertions compare short
 * arrays such as [1, 3, 4]. The "Database" collection keeps these tests from running in parallel
 * with the other database test classes.
 */
using IDEA.CommonModels.TestRuns.Transport;
using IDEA.TestRuns.Services;
using static IDEA.TestRuns.DB.Tests.TestDatabase;

namespace IDEA.TestRuns.DB.Tests;

/// <summary>Runs on days 1 to 4 of May 2031: two units, two models, two testers.</summary>
public sealed class RecordedRuns
{
    public readonly TransportTesterDefinition TesterA = NewTester(), TesterB = NewTester();
    public readonly string ModelA = Unique("Model"), ModelB = Unique("Model"), UnitA = Unique("UNIT"), UnitB = Unique("UNIT");

    /// <summary>
    /// Tester A is registered once and its entity reused for three runs. Day 2 is the only failed
    /// run and the only ModelB run, and day 3 is the only TesterB and UnitB run, so each single
    /// filter below singles out a distinct set.
    /// </summary>
    public RecordedRuns()
    {
        using var service = new TestRunDatabaseService();
        var testerA = service.GetOrRegisterTester(TesterA);
        service.CreateTestRun(testerA, NewRun(ModelA, UnitA, Day(1)));
        service.CreateTestRun(testerA, NewRun(ModelB, UnitA, Day(2), passed: false));
        service.CreateTestRun(service.GetOrRegisterTester(TesterB), NewRun(ModelA, UnitB, Day(3)));
        service.CreateTestRun(testerA, NewRun(ModelA, UnitA, Day(4)));
        // The tests read through new service instances, so they see these runs only once this save
        // has stored them.
        service.SaveContextChanges();
    }

    /// <summary>
    /// The fixed 10:00 start makes Day(n).Date midnight of day n, strictly before that day's run.
    /// </summary>
    public static DateTime Day(int day) => new(2031, 5, day, 10, 0, 0);
}

[Collection("Database")]
public class TestRunQueryTests(RecordedRuns runs) : IClassFixture<RecordedRuns>
{
    /// <summary>
    /// Ordering the days makes each comparison independent of the order the service returns runs
    /// in.
    /// </summary>
    private static int[] Days(IEnumerable<ServerTestRun> found) => found.Select(run => run.StartTime.Day).Order().ToArray();

    private static int[] Query(DateTime from, DateTime to, TestRunFilterConditions conditions = null)
    {
        using var service = new TestRunDatabaseService();
        return Days(service.GetTestRuns(new TestRunQueryRequest(from, to, conditions)));
    }

    [Fact]
    public void GetTestRuns_FiltersByDatesResultModelSerialAndTester()
    {
        var from = RecordedRuns.Day(1).Date;
        var to = RecordedRuns.Day(4).Date;

        // The upper bound is midnight of day 2, yet the 10:00 run of day 2 is expected, so the
        // query must treat DateTo as covering that whole day.
        Assert.Equal([1, 2], Query(from, RecordedRuns.Day(2).Date));
        Assert.Equal([2, 3], Query(RecordedRuns.Day(2).Date, RecordedRuns.Day(3).Date));
        // Pass drops only day 2, the single failed run.
        Assert.Equal([1, 3, 4], Query(from, to, new TestRunFilterConditions(resultType: TestResultType.Pass)));
        Assert.Equal([2], Query(from, to, new TestRunFilterConditions(resultType: TestResultType.Fail)));
        Assert.Equal([1, 3, 4], Query(from, to, new TestRunFilterConditions(modelName: runs.ModelA)));
        Assert.Equal([3], Query(from, to, new TestRunFilterConditions(barcode: runs.UnitB)));
        // The first positional argument of TestRunFilterConditions is a tester definition.
        Assert.Equal([3], Query(from, to, new TestRunFilterConditions(runs.TesterB)));
        // Conditions combine: day 2 fails on model and result, day 3 on tester and unit, leaving
        // days 1 and 4.
        Assert.Equal([1, 4], Query(from, to, new TestRunFilterConditions(runs.TesterA, runs.UnitA, runs.ModelA, TestResultType.Pass)));
    }

    [Fact]
    public void GetTestRuns_OmitsATesterFilterThatMatchesNoTester_OrNoConditions_AndRefusesNoRequest()
    {
        using var service = new TestRunDatabaseService();

        // The tester here is never registered, and all four runs come back, so such a tester
        // filter is dropped rather than matching nothing.
        Assert.Equal([1, 2, 3, 4], Query(RecordedRuns.Day(1).Date, RecordedRuns.Day(4).Date, new TestRunFilterConditions(NewTester())));
        // Conditions are left unset here, which must behave like no filter.
        Assert.Equal([1, 2, 3, 4], Days(service.GetTestRuns(new TestRunQueryRequest { DateFrom = RecordedRuns.Day(1).Date, DateTo = RecordedRuns.Day(4).Date })));
        Assert.Throws<ArgumentNullException>(() => service.GetTestRuns(null));
    }

    [Fact]
    public void TestRunQueryResponse_MapsEachRunWithItsTester()
    {
        using var service = new TestRunDatabaseService();
        var found = service.GetTestRuns(new TestRunQueryRequest(RecordedRuns.Day(1).Date, RecordedRuns.Day(4).Date));

        var response = new TestRunQueryResponse(found);

        // Sorted by start the runs are days 1 to 4, and only day 3 was recorded by tester B.
        Assert.Equal([runs.TesterA.Name, runs.TesterA.Name, runs.TesterB.Name, runs.TesterA.Name],
            response.MatchedTestRuns.OrderBy(result => result.TestStart).Select(result => result.Tester.Name));
        // The only failed run used ModelB as its script name, which the response exposes as
        // Script.
        Assert.Equal(runs.ModelB, response.MatchedTestRuns.Single(result => !result.Result).Script);
    }

    [Fact]
    public void GetUnitTestRuns_GivesEveryRunOfTheUnitWithItsNamedStepResults_BesideRunsWithNoSerialCode()
    {
        using var service = new TestRunDatabaseService();
        // A run with a null serial code on day 5 must not appear in unit A's history.
        service.CreateTestRun(service.GetOrRegisterTester(NewTester()), NewRun(runs.ModelA, null, RecordedRuns.Day(5)));
        service.SaveContextChanges();

        // The spaces around the serial are expected to be trimmed before the lookup.
        var history = service.GetUnitTestRuns($" {runs.UnitA} ").Results;

        Assert.Equal([1, 2, 4], history.Select(result => result.TestRun.TestStart.Day).Order());
        Assert.All(history, result => Assert.Equal(runs.TesterA.Name, result.TestRun.Tester.Name));
        // The default step tree from NewRun is expected to hold exactly one step named Child.
        var child = Assert.Single(history[0].StepResults.StepResults, step => step.Step == "Child");
        Assert.Equal(("Measure", "On"), (child.Method, child.State));
        Assert.Throws<ArgumentException>(() => service.GetUnitTestRuns(" "));
    }

    [Fact]
    public void LastPassedAndFailedRun_AreTheLatestOfTheUnit_OrNull()
    {
        using var service = new TestRunDatabaseService();

        // Unit A passed on days 1 and 4 and failed only on day 2, so the latest of each is 4 and
        // 2; unit B never failed, so the last lookup gives null.
        Assert.Equal(4, service.GetLastPassedTestRun(runs.UnitA).TestStart.Day);
        Assert.Equal(2, service.GetLastFailedTestRun(runs.UnitA).TestStart.Day);
        Assert.Equal(runs.TesterA.Name, service.GetLastTestRun(runs.UnitA, true).Tester.Name);
        Assert.Null(service.GetLastFailedTestRun(runs.UnitB));
    }

    [Fact]
    public void LazyLoadedDatabase_DetectsNoChanges_AndLoadsARunsTesterAndScript()
    {
        // Tester and ScriptName are read below with no explicit loading, so the test depends on
        // lazy loading fetching them on access.
        using var context = TestRunDatabaseService.GetLazyLoadedDatabase();

        var run = context.TestRuns.Single(testRun => testRun.SerialCode == runs.UnitB);

        Assert.False(context.ChangeTracker.AutoDetectChangesEnabled);
        Assert.True(context.ChangeTracker.LazyLoadingEnabled);
        Assert.Equal((runs.TesterB.Name, runs.ModelA), (run.Tester.Name, run.ScriptName));
    }
}
