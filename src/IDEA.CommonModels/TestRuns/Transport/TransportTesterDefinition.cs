/*
 * Copies a tester's name, serial number and production line into settable properties. The
 * parameterless constructor lets callers fill it with an object initializer instead.
 */
using IDEA.CommonModels.Interfaces;

namespace IDEA.CommonModels.TestRuns.Transport;

/// <summary>
/// A serializable copy of a tester definition.
/// </summary>
public class TransportTesterDefinition : ITesterDefinition
{
    public string Name { get; set; }
    public string SerialNumber { get; set; }
    public string ProductionLine { get; set; }

    public TransportTesterDefinition()
    {
    }

    public TransportTesterDefinition(ITesterDefinition basedOn)
    {
        // A null source throws before any property is copied.
        ArgumentNullException.ThrowIfNull(basedOn);
        Name = basedOn.Name;
        SerialNumber = basedOn.SerialNumber;
        ProductionLine = basedOn.ProductionLine;
    }
}
