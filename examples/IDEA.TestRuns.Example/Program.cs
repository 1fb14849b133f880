// The test executive's part: migrate the database, register this tester, record one test run and read back
// the unit's history.
using IDEA.CommonModels.Interfaces;
using IDEA.CommonModels.Tests;
using IDEA.CommonModels.TestRuns.Transport;
using IDEA.TestRuns.Services;

// Stores one three-step test run for a unit with a new serial and reads that unit's runs back,
// printing each run and its step results. The write and the read use two service instances one
// after the other, so the second is created only after the first has saved and been disposed.
TestRunDatabaseService.ApplyPendingMigrations();
Console.WriteLine($"Pending migrations: {TestRunDatabaseService.GetPendingMigrationsCount()}");

// The serial has one-second resolution, so two runs started within the same second share a serial.
var serial = $"UNIT-{DateTime.Now:yyyyMMddHHmmss}";
var start = DateTime.Now;
var root = new StepResult("Functional test", null, null, start, true);
// Setting Parent lets Position find each child's index: "Power on" is 0 and "Measure current" is
// 1. The root has no parent, so its Position falls back to 0.
root.Children.Add(new StepResult("Power on", "SetSupply", "Powered", start, true) { Parent = root });
root.Children.Add(new StepResult("Measure current", "ReadCurrent", "Powered", start.AddSeconds(2), true) { Parent = root });
// The collection expression lists the root followed by its children, three results in all, and the
// end time gives a duration of 5 seconds.
var run = new TestRun("Example model", serial, start, start.AddSeconds(5), true, [root, .. root.Children]);

using (var service = new TestRunDatabaseService())
{
    var tester = service.GetOrRegisterTester(new TransportTesterDefinition
    {
        Name = "Example tester", SerialNumber = "EX-0001", ProductionLine = "Line 1"
    });
    service.CreateTestRun(tester, run);
    service.SaveContextChanges();
}

using (var service = new TestRunDatabaseService())
{
    foreach (var result in service.GetUnitTestRuns(serial).Results)
    {
        var testRun = result.TestRun;
        Console.WriteLine($"Run {testRun.Id}: unit {testRun.SerialCode}, script '{testRun.Script}', tester '{testRun.Tester.Name}', passed: {testRun.Result}");
        // The root step has no method or state, so its line prints "-" for both.
        foreach (var step in result.StepResults.StepResults)
            Console.WriteLine($"  {step.Step} (method {step.Method ?? "-"}, state {step.State ?? "-"}): {(step.Result ? "pass" : "fail")}");
    }
}

record TestRun(string ScriptName, string SerialCode, DateTime StartTime, DateTime EndTime, bool Passed,
    IEnumerable<ITEStepResult> StepResults) : ITETestRun
{
    public int Nest => 0;
    public double DurationInSeconds => (EndTime - StartTime).TotalSeconds;
}

record StepResult(string StepName, string MethodName, string StateName, DateTime StartTime, bool Passed) : ITEStepResult
{
    public StepResult Parent { get; init; }
    public List<StepResult> Children { get; } = [];
    /// <summary>
    /// IndexOf matches by record value equality, not by reference.
    /// </summary>
    public int Position => Parent?.Children.IndexOf(this) ?? 0;
    public StepFailType? FailType => null;
    public int Attempts => 1;
    public double DurationInSeconds => 1.5;
    public string Details => string.Empty;
    public StepTimeoutState TimeoutCondition => StepTimeoutState.TimeoutNotDefined;
    public StepMaxAttemptsState MaxAttemptsCondition => StepMaxAttemptsState.MaxAttemptsStateNotDefined;
    ITEStepResult ITEStepResult.Parent => Parent;
    IEnumerable<ITEStepResult> ITEStepResult.Children => Children;
}
