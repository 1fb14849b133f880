/*
 * Exercises PanelPersistenceService. A panel upload is committed as one test run per unit. Sending
 * the same data again is reported as already committed. An upload that differs from the committed
 * one is refused, and so is a resend once the stored rows no longer match the payload. Each test
 * uses a new execution id and its own script name and tester, so tests that share the database
 * never see each other's runs.
 */
using IDEA.CommonModels.TestRuns.Panel;
using IDEA.CommonModels.TestRuns.Transport;
using IDEA.TestRuns.Services;
using Microsoft.EntityFrameworkCore;
using static IDEA.TestRuns.DB.Tests.TestDatabase;

namespace IDEA.TestRuns.DB.Tests;

[Collection("Database")]
public class PanelPersistenceTests
{
    /// <summary>
    /// Scope times are derived from this fixed start. A scope in nest n starts n minutes after it
    /// and ends two minutes after that.
    /// </summary>
    private static readonly DateTime Start = new(2026, 4, 1, 9, 0, 0);
    private readonly PanelPersistenceService _panels = new(Options);
    private readonly TransportTesterDefinition _tester = NewTester();
    private readonly string _script = Unique("Panel");

    /// <summary>Two units in nests 0 and 1, two portions each (unit 0's P2 in <paramref name="secondNest"/>); a failed virtual scope covers nest 1.</summary>
    private PanelUpload Upload(Guid executionId, string fixtureError = "fixture fault", int secondNest = 0)
    {
        // Every scope reports 60 seconds, even though its start and end lie two minutes apart.
        PanelUploadScope Scope(int? unit, int nest, string portion, bool passed = true, string error = null, params PanelStep[] steps) => new()
        {
            UnitIndex = unit, Nest = nest, Portion = portion, ScriptName = _script, Tester = _tester, StartTime = Start.AddMinutes(nest),
            EndTime = Start.AddMinutes(nest + 2), DurationInSeconds = 60, Passed = passed, ErrorDetails = error, StepResults = steps
        };
        // With the default secondNest of 0, unit 0 is tested entirely in nest 0. The failed
        // virtual scope on nest 1 then reaches only unit 1, which is why the second run alone
        // fails.
        return new PanelUpload(new PanelUploadData
        {
            ExecutionId = executionId,
            Units = [new() { UnitIndex = 0, VirtualNestIndex = 0, SerialCode = $"{executionId:N}-0" }, new() { UnitIndex = 1, VirtualNestIndex = 1, SerialCode = $"{executionId:N}-1" }],
            Scopes =
            [
                Scope(0, 0, "P1", steps: Step("Root", children: Step("Child", "Measure", "On"))), Scope(0, secondNest, "P2", steps: Step("Root")),
                Scope(1, 1, "P1", steps: Step("Root", children: Step("Child", "Measure", "On"))), Scope(1, 1, "P2", steps: Step("Root")),
                Scope(null, 1, "Fixture", false, fixtureError)
            ]
        });
    }

    /// <summary>
    /// Runs are matched by the execution id's string form and sorted by unit index, so list
    /// positions 0 and 1 are units 0 and 1.
    /// </summary>
    private static List<ServerTestRun> StoredRuns(TestRunDatabaseService service, Guid executionId) =>
        service.TestRuns.Where(run => run.PanelExecutionId == executionId.ToString()).OrderBy(run => run.UnitIndex).ToList();

    [Fact]
    public async Task Panel_IsCommittedAsOneRunPerUnit_OnceOnly_AndReadBack()
    {
        var executionId = Guid.NewGuid();
        var upload = Upload(executionId);

        // The second call builds a fresh upload from the same data. It gives the same payload, so
        // it is reported as already committed instead of being stored twice.
        Assert.Equal(new PanelCommitResult(executionId, false), await _panels.CreateTestRunsAsync(upload));
        Assert.Equal(new PanelCommitResult(executionId, true), await _panels.CreateTestRunsAsync(Upload(executionId)));

        using (var service = new TestRunDatabaseService())
        {
            var runs = StoredRuns(service, executionId);
            Assert.Equal([$"{executionId:N}-0", $"{executionId:N}-1"], runs.Select(run => run.SerialCode));
            Assert.Equal([(true, ""), (false, "fixture fault")], runs.Select(run => (run.Passed, run.ErrorDetails)));
            // The expected 120 agrees both with the sum of unit 0's two 60-second scopes and with
            // the two-minute span they share.
            Assert.Equal((_script, _tester.SerialNumber, 120.0), (runs[0].ScriptName, runs[0].Tester.SerialNumber, runs[0].DurationInSeconds));
            // P1 contributes Root and Child and P2 contributes Root alone, which gives P1, P1, P2.
            // The virtual scope has no steps, so it adds nothing to unit 1's results.
            Assert.All(runs, run => Assert.Equal(["P1", "P1", "P2"], run.StepResults.Select(result => result.PanelPortion.Portion).Order()));
            var child = runs[1].StepResults.Single(result => result.StepName == "Child");
            Assert.Equal(("Root", "Measure", "P1"), (child.Parent.StepName, child.MethodName, child.Parent.PanelPortion.Portion));
            // Root has no method and no state in both portions and for both units, so it is stored
            // as a single step, and Child as another.
            Assert.Equal(2, service.GetScript(_script).Steps.Count);
        }

        // Reading back returns the payload exactly as it was stored.
        Assert.Equal(upload.Payload, (await _panels.ReadAsync(executionId)).Payload);
    }

    [Fact]
    public async Task Panel_WithAUnitTestedInTwoNests_IsReportedAsCommittedWhenSentAgain()
    {
        var executionId = Guid.NewGuid();
        // With secondNest 1, unit 0's P2 lies in nest 1, so the virtual scope also reaches unit 0.
        // The resend must still be recognised as committed.
        await _panels.CreateTestRunsAsync(Upload(executionId, secondNest: 1));

        Assert.True((await _panels.CreateTestRunsAsync(Upload(executionId, secondNest: 1))).AlreadyCommitted);
    }

    [Fact]
    public async Task Upload_ConflictingWithTheCommittedExecution_IsRefused()
    {
        var executionId = Guid.NewGuid();
        await _panels.CreateTestRunsAsync(Upload(executionId));

        // The upload differs only in the virtual scope's error text. It is refused, and no runs
        // are added beyond the first two.
        await Assert.ThrowsAsync<InvalidOperationException>(() => _panels.CreateTestRunsAsync(Upload(executionId, "another fault")));
        using var service = new TestRunDatabaseService();
        Assert.Equal(2, StoredRuns(service, executionId).Count);
    }

    /// <summary>
    /// Each statement changes one stored fact that the payload fixes: the unit count, a serial
    /// code, a virtual nest index, a portion's nest, or the child step results. After that change,
    /// resending the identical upload must throw.
    /// </summary>
    [Theory]
    [InlineData("UPDATE panel_execution SET UnitCount = 3 WHERE ExecutionId = {0}")]
    [InlineData("UPDATE test_run SET Barcode = 'other' WHERE PanelExecutionId = {0} AND UnitIndex = 1")]
    [InlineData("UPDATE test_run SET VirtualNestIndex = 5 WHERE PanelExecutionId = {0} AND UnitIndex = 1")]
    [InlineData("UPDATE panel_portion p JOIN test_run r ON r.Id = p.TestRunId SET p.Nest = 4 WHERE r.PanelExecutionId = {0} AND p.Portion = 'P2'")]
    [InlineData("DELETE s FROM step_result s JOIN test_run r ON r.Id = s.Test_run_id WHERE r.PanelExecutionId = {0} AND s.Parent_Id IS NOT NULL")]
    public async Task CommittedExecution_ThatNoLongerMatchesItsPayload_IsRefused(string tampering)
    {
        var executionId = Guid.NewGuid();
        await _panels.CreateTestRunsAsync(Upload(executionId));
        // The raw SQL alters the rows directly, with the execution id's string passed in as
        // parameter {0}.
        using (var service = new TestRunDatabaseService())
            service.Database.ExecuteSqlRaw(tampering, executionId.ToString());

        await Assert.ThrowsAsync<InvalidOperationException>(() => _panels.CreateTestRunsAsync(Upload(executionId)));
    }
}
