namespace IDEA.CommonModels.TestRuns.Panel;

/// <summary>
/// The portion of the panel that a unit was tested on, and in which nest.
/// </summary>
public sealed record PanelAssignment(int UnitIndex, string Portion, int Nest);
