/*
 * Checks that a script with two steps, a method and a state is stored, found and then deleted,
 * using three separate services in turn. The first service stores the data, the second reads it
 * back, checks that get-or-create calls reuse it and queues the deletions, and the third confirms
 * that the rows are gone. Each service is a fresh context, so every read goes to the database. The
 * unique names keep these rows apart from those of other tests.
 */
using IDEA.TestRuns.Services;
using static IDEA.TestRuns.DB.Tests.TestDatabase;

namespace IDEA.TestRuns.DB.Tests;

[Collection("Database")]
public class CatalogueTests
{
    [Fact]
    public void ScriptWithItsSteps_MethodsAndStates_AreStoredFoundOnceAndDeleted()
    {
        string scriptName = Unique("Script"), methodName = Unique("Method"), stateName = Unique("State");
        using (var service = new TestRunDatabaseService())
        {
            var script = service.GetOrCreateScript(scriptName);
            service.CreateStep("Measure", script, service.GetOrCreateMethod(methodName), service.GetOrCreateState(stateName));
            service.CreateStep("Report", script);
            service.SaveContextChanges();
        }

        using (var service = new TestRunDatabaseService())
        {
            // With lazy loading off, the method and state read below are present only if GetScript
            // loads each step together with them.
            service.ChangeTracker.LazyLoadingEnabled = false;
            var script = service.GetScript(scriptName);
            var measure = Assert.Single(script.Steps, step => step.Name == "Measure");
            Assert.Equal((methodName, stateName), (measure.Method.Name, measure.State.Name));
            Assert.Null(Assert.Single(script.Steps, step => step.Name == "Report").Method);
            // Assert.Same shows that each get-or-create call returns the instance this context
            // already tracks, so it creates nothing new.
            Assert.Same(script, service.GetOrCreateScript(scriptName));
            Assert.Same(measure.Method, service.GetOrCreateMethod(methodName));
            Assert.Same(measure.State, service.GetOrCreateState(stateName));

            // Deletions are only queued until SaveContextChanges runs, and the third service
            // confirms that they reached the database.
            service.DeleteScript(script);
            service.DeleteMethod(measure.Method);
            service.DeleteState(measure.State);
            service.SaveContextChanges();
        }

        using (var service = new TestRunDatabaseService())
        {
            Assert.Null(service.GetScript(scriptName));
            Assert.Null(service.GetMethod(methodName));
            Assert.Null(service.GetState(stateName));
        }
    }
}
