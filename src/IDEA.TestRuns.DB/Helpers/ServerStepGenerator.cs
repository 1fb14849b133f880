using IDEA.CommonModels.Interfaces;
using IDEA.Databases.Models;
using IDEA.TestRuns.Services;

namespace IDEA.TestRuns.DB.Helpers;

/// <summary>
/// Finds the step of a script that a step result ran, or creates it: a step of that script with the same name,
/// method and state is reused, within a run and across runs.
/// </summary>
public class ServerStepGenerator
{
    private readonly TestRunDatabaseService _service;
    private readonly ServerScript _script;
    private readonly List<ServerStep> _steps;
    private readonly Dictionary<string, ServerMethod> _methods = new();
    private readonly Dictionary<string, ServerState> _states = new();

    /// <param name="stepResults">The step results to come, whose methods and states are resolved once, here.</param>
    public ServerStepGenerator(TestRunDatabaseService service, ServerScript script, IEnumerable<ITEStepResult> stepResults)
    {
        _service = service ?? throw new ArgumentNullException(nameof(service));
        _script = script ?? throw new ArgumentNullException(nameof(script));
        _steps = script.Steps.ToList();
        foreach (var stepResult in stepResults)
        {
            GetOrCreate(_methods, stepResult.MethodName, _service.GetOrCreateMethod);
            GetOrCreate(_states, stepResult.StateName, _service.GetOrCreateState);
        }
    }

    public ServerStep GetOrCreateStep(ITEStepResult stepResult)
    {
        var method = GetOrCreate(_methods, stepResult.MethodName, _service.GetOrCreateMethod);
        var state = GetOrCreate(_states, stepResult.StateName, _service.GetOrCreateState);
        var wanted = new ServerStep(stepResult.StepName, _script.Id, method?.Id, state?.Id);
        var step = _steps.FirstOrDefault(known => known.Equals(wanted));
        if (step != null)
            return step;

        step = _service.CreateStep(stepResult.StepName, _script, method, state);
        _steps.Add(step);
        return step;
    }

    private static T GetOrCreate<T>(Dictionary<string, T> known, string name, Func<string, DbNameAddConditions, T> getOrCreate)
    {
        if (string.IsNullOrWhiteSpace(name))
            return default;
        if (!known.TryGetValue(name, out var item))
            known[name] = item = getOrCreate(name, null);
        return item;
    }
}
