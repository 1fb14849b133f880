/*
 * Stores a panel upload as one panel execution row, one test run per unit, one portion row per
 * unit scope and a tree of step results under each portion, all inside one transaction, and can
 * read the stored payload back. CreateTestRunsAsync first looks for an execution with the same id.
 * If one exists, Match compares it with the decoded upload and either reports it as already
 * committed or throws on a conflict. Otherwise BuildAsync preloads lookup tables and adds the
 * whole graph, which a single SaveChanges writes before the commit. Each public call creates and
 * disposes its own context.
 */
#pragma warning disable CA2100
using System.Text.Json;
using IDEA.CommonModels.Extensions;
using IDEA.CommonModels.Interfaces;
using IDEA.CommonModels.TestRuns.Panel;
using IDEA.TestRuns.DB;
using Microsoft.EntityFrameworkCore;
using MySql.Data.MySqlClient;
using Serilog;
namespace IDEA.TestRuns.Services;

public sealed class PanelPersistenceService(DbContextOptions options)
{
    /// <summary>
    /// MySQL's error number for a duplicate entry on a unique key.
    /// </summary>
    private const int DuplicateKeyError = 1062;
    private readonly DbContextOptions _options = options ?? throw new ArgumentNullException(nameof(options));
    /// <summary>
    /// The boolean in the result is true when a matching execution was already stored and false
    /// when this call wrote it.
    /// </summary>
    public async Task<PanelCommitResult> CreateTestRunsAsync(PanelUpload upload, CancellationToken cancellationToken = default)
    {
        PanelUploadData data = upload.Read();
        int count = data.Units.Count;
        TestRunDatabaseService context = new(_options);
        try
        {
            // Checking before opening the transaction lets a repeated upload return without
            // writing, while a differing stored execution throws InvalidOperationException here.
            if (await IsCommittedAsync(context, upload, count, cancellationToken)) return new(upload.ExecutionId, true);
            await using var transaction = await context.Database.BeginTransactionAsync(cancellationToken);
            try
            {
                await BuildAsync(context, upload, data, cancellationToken);
                // Every entity added by BuildAsync goes out in this one save, so a failure
                // followed by rollback leaves no partial graph.
                await context.SaveChangesAsync(cancellationToken);
                await context.Database.CommitTransactionAsync(cancellationToken);
                return new(upload.ExecutionId, false);
            }
            catch (DbUpdateException exception) when (exception.InnerException is MySqlException mysql && mysql.Number == DuplicateKeyError)
            {
                await context.Database.RollbackTransactionAsync(cancellationToken);
                // Another writer may have inserted the same execution id between the first check
                // and this save; re-reading after rollback turns that race into success when the
                // stored graph matches, and otherwise rethrows the duplicate-key error.
                if (await IsCommittedAsync(context, upload, count, cancellationToken)) return new(upload.ExecutionId, true);
                throw;
            }
            catch
            {
                await context.Database.RollbackTransactionAsync(cancellationToken);
                throw;
            }
        }
        finally { await context.DisposeAsync(); }
    }

    /// <summary>
    /// Match never returns false: it returns true or throws. The raw payload strings must be equal,
    /// and the run count must equal the unit count, so a batch with missing runs is rejected.
    /// </summary>
    private static bool Match(ServerPanelExecution existing, PanelUpload upload, int count)
    {
        if (existing.FormatVersion != 1 || existing.Payload != upload.Payload || existing.UnitCount != count || existing.TestRuns.Count != count)
        {
            Log.Warning("Panel upload conflict {PanelExecutionId}", upload.ExecutionId);
            throw new InvalidOperationException("Panel execution identity conflicts with an existing payload or incomplete batch.");
        }
        var data = upload.Read();
        foreach (var run in existing.TestRuns) ValidateExistingRun(run, data);
        return true;
    }

    private static void ValidateExistingRun(ServerTestRun run, PanelUploadData data)
    {
        // SingleOrDefault throws if two units in the payload share a unit index.
        var unit = data.Units.SingleOrDefault(item => item.UnitIndex == run.UnitIndex);
        var portions = data.Scopes.Where(scope => scope.UnitIndex == run.UnitIndex).ToArray();
        // Stored portions are rebuilt as assignments and compared element by element with the
        // upload's assignments for the unit, with both sides sorted ordinally by portion name.
        // Step counts use flattened trees, so a root with two children counts as three.
        if (unit == null || unit.SerialCode != run.SerialCode || unit.VirtualNestIndex != run.VirtualNestIndex ||
            !run.Portions.Select(portion => new PanelAssignment(unit.UnitIndex, portion.Portion, portion.Nest)).OrderBy(item => item.Portion, StringComparer.Ordinal).SequenceEqual(data.Assignments.Where(item => item.UnitIndex == unit.UnitIndex).OrderBy(item => item.Portion, StringComparer.Ordinal)) ||
            run.StepResults.Count != portions.Sum(portion => Flatten(portion.StepResults).Count()))
        {
            Log.Warning("Panel upload graph conflict {PanelExecutionId}", data.ExecutionId);
            throw new InvalidOperationException("Committed panel graphs are incomplete or inconsistent with the immutable payload.");
        }
    }

    private static async Task<bool> IsCommittedAsync(TestRunDatabaseService context, PanelUpload upload, int count, CancellationToken token)
    {
        // The split query loads runs, portions and step results in separate queries rather than
        // one wide join, and AsNoTracking keeps these rows out of the change tracker.
        var existing = await context.PanelExecutions.AsNoTracking().AsSplitQuery().Include(panel => panel.TestRuns).ThenInclude(run => run.Portions).Include(panel => panel.TestRuns).ThenInclude(run => run.StepResults)
            .SingleOrDefaultAsync(panel => panel.ExecutionId == upload.ExecutionId.ToString(), token);
        if (existing == null) return false;
        return Match(existing, upload, count);
    }

    /// <summary>
    /// Depth-first pre-order: each step is yielded before its children, and recursion depth equals
    /// tree depth.
    /// </summary>
    private static IEnumerable<PanelStep> Flatten(IEnumerable<PanelStep> roots)
    { foreach (var root in roots) { yield return root; foreach (var child in Flatten(root.Children)) yield return child; } }

    private static void AddSteps(TestRunDatabaseService context, ServerTestRun run, ServerScript script, PanelUploadScope scope, ServerPanelPortion portion)
    {
        foreach (var root in scope.StepResults) AddStep(context, run, script, root, null, portion);
    }

    private static void AddStep(TestRunDatabaseService context, ServerTestRun run, ServerScript script, PanelStep source, ServerStepResult? parent, ServerPanelPortion portion)
    {
        var method = source.MethodName is null ? null : context.ResolvePanelMethod(source.MethodName);
        var state = source.StateName is null ? null : context.ResolvePanelState(source.StateName);
        // Only the Local view is searched, which holds the steps preloaded by BuildAsync plus any
        // tracked since, so matching costs no database query per step; when there is no match the
        // context creates the step.
        var step = context.Steps.Local.FirstOrDefault(item => item.ScriptId == script.Id && item.Name == source.StepName && item.MethodId == method?.Id && item.StateId == state?.Id) ?? context.CreateStep(source.StepName, script, method, state, null);
        // Ids come from NextPanelStepId rather than from the database, so a child can copy its
        // parent's Id into ParentId before anything is saved.
        var result = new ServerStepResult(source, run.Id, step.Id, context.NextPanelStepId())
        {
            TestRun = run, Step = step, Parent = parent, ParentId = parent?.Id, PanelPortion = portion,
            Details = source.Details, DurationInSeconds = source.DurationInSeconds
        };
        context.StepResults.Add(result);
        foreach (var child in source.Children) AddStep(context, run, script, child, result, portion);
    }

    private static async Task BuildAsync(TestRunDatabaseService context, PanelUpload upload, PanelUploadData data, CancellationToken token)
    {
        // These loads fill the local change tracker that AddStep searches. Scripts are loaded with
        // their steps so existing step definitions are found.
        await context.Testers.LoadAsync(token);
        await context.Scripts.Include(script => script.Steps).LoadAsync(token);
        await context.Methods.LoadAsync(token);
        await context.States.LoadAsync(token);
        // FormatVersion 1 is the only version that Match and ReadAsync accept.
        var panel = new ServerPanelExecution
        {
            ExecutionId = upload.ExecutionId.ToString(), FormatVersion = 1,
            UnitCount = data.Units.Count, Payload = upload.Payload
        };
        context.PanelExecutions.Add(panel);
        foreach (var unit in data.Units) BuildUnit(context, panel, unit, data.Scopes, data.IsOrdinaryRun);
    }

    private static void BuildUnit(TestRunDatabaseService context, ServerPanelExecution panel, PanelUploadUnit unit, IReadOnlyList<PanelUploadScope> scopes, bool isOrdinaryRun)
    {
        // Sorting by nest, then ordinally by portion name, makes first deterministic, and First
        // throws if a unit has no scopes. Virtual scopes have no unit index and share a nest with
        // one of this unit's portions. They affect pass state and errors but get no portion rows
        // or steps.
        var portions = scopes.Where(scope => scope.UnitIndex == unit.UnitIndex).OrderBy(scope => scope.Nest).ThenBy(scope => scope.Portion, StringComparer.Ordinal).ToArray();
        var first = portions.First();
        var virtualScopes = scopes.Where(scope => scope.UnitIndex == null && portions.Any(portion => portion.Nest == scope.Nest)).ToArray();
        var script = context.ResolvePanelScript(first.ScriptName);
        var tester = context.ResolvePanelTester(first.Tester);
        var startTime = portions.Min(scope => scope.StartTime);
        var endTime = portions.Max(scope => scope.EndTime);
        // Ordinary runs take the first portion's duration. Otherwise the run spans earliest start
        // to latest end: portions 10:00:00–10:00:30 and 10:00:20–10:01:00 give 60 seconds. Passed
        // requires every portion and virtual scope to pass.
        var run = new ServerTestRun
        {
            Id = context.NextPanelRunId(), PanelExecution = panel, PanelExecutionId = panel.ExecutionId, UnitIndex = unit.UnitIndex,
            VirtualNestIndex = unit.VirtualNestIndex, SerialCode = unit.SerialCode, Nest = first.Nest, Script = script,
            ScriptId = script.Id, Tester = tester, TesterId = tester.Id, StartTime = startTime, EndTime = endTime,
            DurationInSeconds = isOrdinaryRun ? first.DurationInSeconds : (endTime - startTime).TotalSeconds, Passed = portions.Concat(virtualScopes).All(scope => scope.Passed),
            ErrorDetails = GetErrors(portions.Concat(virtualScopes))
        };
        context.TestRuns.Add(run);
        foreach (var source in portions)
        {
            // Each portion resolves its own tester and script, which may differ from the run-level
            // ones taken from the first portion.
            var portionTester = context.ResolvePanelTester(source.Tester);
            var portion = new ServerPanelPortion { TestRun = run, Nest = source.Nest, Portion = source.Portion, ScriptName = source.ScriptName, Tester = portionTester, TesterId = portionTester.Id };
            context.PanelPortions.Add(portion);
            AddSteps(context, run, context.ResolvePanelScript(source.ScriptName), source, portion);
        }
    }

    /// <summary>
    /// Null errors are skipped and the rest are joined by newlines, so errors A and B give "A",
    /// newline, "B". With no errors the result is an empty string, not null. Throwing on over 1000
    /// characters aborts the whole upload through the rollback.
    /// </summary>
    private static string? GetErrors(IEnumerable<PanelUploadScope> scopes)
    {
        var value = string.Join(Environment.NewLine, scopes.Select(scope => scope.ErrorDetails).Where(error => error != null));
        if (value.Length > 1000) throw new ArgumentException("Combined run error exceeds the ordinary result column; full evidence is retained in the upload input.");
        return value;
    }

    public async Task<PanelUpload> ReadAsync(Guid executionId, CancellationToken cancellationToken = default)
    {
        TestRunDatabaseService context = new(_options);
        try
        {
            // SingleAsync throws when no execution has this id. The id is matched in the same
            // ToString format that BuildAsync stores.
            var execution = await context.PanelExecutions.AsNoTracking().SingleAsync(item => item.ExecutionId == executionId.ToString(), cancellationToken);
            if (execution.FormatVersion != 1) throw new NotSupportedException("Unknown panel payload version.");
            // The upload is rebuilt from the stored JSON rather than from the relational rows.
            return new PanelUpload(JsonSerializer.Deserialize<PanelUploadData>(execution.Payload)!);
        }
        finally { await context.DisposeAsync(); }
    }
}
