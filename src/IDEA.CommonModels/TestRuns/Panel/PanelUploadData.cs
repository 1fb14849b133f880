using System.Text.Json.Serialization;

namespace IDEA.CommonModels.TestRuns.Panel;

/// <summary>
/// What a panel execution produced: the panel's units and the scopes (unit portions and whole-nest virtual scopes) tested.
/// </summary>
public sealed class PanelUploadData
{
    public Guid ExecutionId { get; init; }

    /// <summary>True when each unit was tested as an ordinary run, so a run lasts as its first portion.</summary>
    public bool IsOrdinaryRun { get; init; }

    public IReadOnlyList<PanelUploadUnit> Units { get; init; } = [];

    public IReadOnlyList<PanelUploadScope> Scopes { get; init; } = [];

    /// <summary>The unit–portion–nest triples that the unit scopes give.</summary>
    [JsonIgnore]
    public IEnumerable<PanelAssignment> Assignments =>
        Scopes.Where(scope => scope.UnitIndex.HasValue).Select(scope => new PanelAssignment(scope.UnitIndex!.Value, scope.Portion, scope.Nest));
}
