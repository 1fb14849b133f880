namespace IDEA.CommonModels.Interfaces;

/// <summary>
/// A tester (test station): its name, serial number and production line.
/// </summary>
public interface ITesterDefinition : INameData
{
    string SerialNumber { get; }
    string ProductionLine { get; }
}
