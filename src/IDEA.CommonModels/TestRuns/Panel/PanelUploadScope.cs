using IDEA.CommonModels.TestRuns.Transport;

namespace IDEA.CommonModels.TestRuns.Panel;

/// <summary>
/// A portion of the panel tested in one nest. It belongs to the unit <see cref="UnitIndex"/>, or, with no unit,
/// to its whole nest: a virtual scope whose result and error count for every unit in that nest.
/// </summary>
public sealed class PanelUploadScope
{
    public int? UnitIndex { get; init; }
    public int Nest { get; init; }
    public string Portion { get; init; }
    public string ScriptName { get; init; }
    public TransportTesterDefinition Tester { get; init; }
    public DateTime StartTime { get; init; }
    public DateTime EndTime { get; init; }
    public double DurationInSeconds { get; init; }
    public bool Passed { get; init; }
    public string ErrorDetails { get; init; }
    public IReadOnlyList<PanelStep> StepResults { get; init; } = [];
}
