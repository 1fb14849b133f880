/*
 * Records runs through the service and reads them back through fresh service instances, checking
 * the stored step-result tree, reuse of script steps across runs, refusal of malformed runs, and
 * the expand and change-notification rules of ServerStepResult. Tree builds a Root with a Power
 * step and a Measure step whose single child repeats Power, Supply, On, giving four step results
 * but only three distinct steps. Steps are matched on name, method and state together, which the
 * second test shows by varying each.
 */
using IDEA.CommonModels.TestRuns.Panel;
using IDEA.TestRuns.Services;
using static IDEA.TestRuns.DB.Tests.TestDatabase;

namespace IDEA.TestRuns.DB.Tests;

[Collection("Database")]
public class TestRunRecordingTests
{
    /// <summary>
    /// The second recorded run starts one hour after this.
    /// </summary>
    private static readonly DateTime Start = new(2026, 3, 1, 8, 0, 0);

    private static PanelStep Tree() =>
        Step("Root", children: [Step("Power", "Supply", "On"), Step("Measure", "Read", "On", Step("Power", "Supply", "On"))]);

    [Fact]
    public void TestRun_IsRecordedWithItsStepResultTree_AndItsStepsAreReused()
    {
        string script = Unique("Script"), serial = Unique("UNIT");
        var testerDefinition = NewTester();
        // Each block uses a new service, so later reads rest on what SaveContextChanges stored.
        using (var service = new TestRunDatabaseService())
        {
            service.CreateTestRun(service.GetOrRegisterTester(testerDefinition), NewRun(script, serial, Start, roots: Tree()));
            service.SaveContextChanges();
        }

        using (var service = new TestRunDatabaseService())
        {
            var run = service.TestRuns.Single(testRun => testRun.SerialCode == serial);
            Assert.Equal((script, testerDefinition.SerialNumber), (run.ScriptName, run.Tester.SerialNumber));
            var root = Assert.Single(run.StepResults, result => result.IsRoot);
            Assert.Equal("Root", root.StepName);
            // Children sorted by Id come back in the order the tree listed them.
            Assert.Equal(["Power", "Measure"], root.Children.OrderBy(child => child.Id).Select(child => child.StepName));
            var nested = Assert.Single(root.Children.Single(child => child.StepName == "Measure").Children);
            Assert.Equal(("Power", "Supply", "On"), (nested.StepName, nested.MethodName, nested.StateName));
            // The nested Power result links through Measure back to the same root instance.
            Assert.Same(root, nested.Parent.Parent);
            // Three steps: Root, Power with Supply and On, and Measure; the nested Power reuses
            // the first.
            Assert.Equal(3, service.GetScript(script).Steps.Count);

            service.CreateTestRun(service.GetTester(testerDefinition), NewRun(script, serial, Start.AddHours(1), roots: Tree()));
            service.SaveContextChanges();
        }

        using (var service = new TestRunDatabaseService())
        {
            Assert.Equal(2, service.TestRuns.Count(testRun => testRun.SerialCode == serial));
            // Still three after a second run with the same tree, so the script's steps are shared
            // across runs.
            Assert.Equal(3, service.GetScript(script).Steps.Count);
        }
    }

    [Fact]
    public void Steps_DifferingInMethodOrState_AreKeptApart()
    {
        var script = Unique("Script");
        using var service = new TestRunDatabaseService();
        // Root plus four Power variants that differ in method, state or their absence give five
        // distinct steps.
        var roots = Step("Root", children: [Step("Power", "Supply", "On"), Step("Power", "Supply", "Off"), Step("Power", "Other", "On"), Step("Power")]);

        var run = service.CreateTestRun(service.GetOrRegisterTester(NewTester()), NewRun(script, Unique("UNIT"), Start, roots: roots));

        // No save is needed here: CreateTestRun already returns a run whose results point at five
        // distinct steps.
        Assert.Equal(5, run.StepResults.Select(result => result.Step).Distinct().Count());
        Assert.Equal(5, run.StepResults.Select(result => result.Id).Distinct().Count());
    }

    [Fact]
    public void CreateTestRun_RefusesAnEmptyScriptName_AndMoreThanOneRoot()
    {
        using var service = new TestRunDatabaseService();
        var tester = service.GetOrRegisterTester(NewTester());

        Assert.Throws<InvalidOperationException>(() => service.CreateTestRun(tester, NewRun(" ", Unique("UNIT"), Start)));
        // Two root steps are refused just as a blank script name is.
        Assert.Throws<InvalidOperationException>(() => service.CreateTestRun(tester, NewRun(Unique("Script"), Unique("UNIT"), Start, true, Step("A"), Step("B"))));
    }

    [Fact]
    public void ExpandingAStepResult_ExpandsItsAncestors_AndOnlyChangesAreNotified()
    {
        // These are plain objects with no database, testing only the tree's expand and notify
        // logic.
        var root = new ServerStepResult();
        var child = new ServerStepResult { Parent = root };
        var grandChild = new ServerStepResult { Parent = child };
        var changes = new List<string>();
        root.PropertyChanged += (_, e) => changes.Add($"root.{e.PropertyName}");
        grandChild.PropertyChanged += (_, e) => changes.Add($"grandChild.{e.PropertyName}");

        // Expanding the grandchild also expands its ancestors, and root's notification is recorded
        // before the grandchild's own.
        grandChild.IsExpanded = true;
        // Assigning the value it already has raises no notification.
        grandChild.IsExpanded = true;
        grandChild.IsSelected = true;
        // Collapsing root leaves the grandchild expanded, so collapsing does not pass down.
        root.IsExpanded = false;

        Assert.True(child.IsExpanded);
        Assert.True(grandChild.IsExpanded);
        Assert.Equal(["root.IsExpanded", "grandChild.IsExpanded", "grandChild.IsSelected", "root.IsExpanded"], changes);
    }
}
