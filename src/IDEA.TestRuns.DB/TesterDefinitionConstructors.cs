/*
 * Constructs Tester entities either from raw values or from an ITesterDefinition. Both paths chain
 * to the parameterless constructor, so TestRuns starts as an empty set, and both then share
 * Initialize for validation and trimming.
 */
using IDEA.CommonModels.Interfaces;
using System;
using System.Collections.Generic;

namespace IDEA.TestRuns.DB
{
    public partial class Tester
    {
        public Tester() 
        {
            TestRuns = new HashSet<ServerTestRun>();
        }
        public Tester(string name, string serialNumber, string productionLine, int index = -1)
            : this()
        {
            // Id defaults to -1 when no index is given.
            Id = index;
            Initialize(name, serialNumber, productionLine);
        }
        public Tester(ITesterDefinition basedOn, int index = -1)
            : this()
        {
            if (basedOn == null)
                throw new ArgumentNullException(nameof(basedOn));

            Id = index;
            Initialize(basedOn.Name, basedOn.SerialNumber, basedOn.ProductionLine);
        }

        private void Initialize(string name, string serialNumber, string productionLine)
        {
            // Null, empty or whitespace-only values are rejected before any of the three text
            // properties is set. Accepted values are stored trimmed, so "  Line A " becomes "Line
            // A".
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException($"'{nameof(name)}' cannot be null or empty", nameof(name));
            if (string.IsNullOrWhiteSpace(serialNumber))
                throw new ArgumentException($"'{nameof(serialNumber)}' cannot be null or empty", nameof(serialNumber));
            if (string.IsNullOrWhiteSpace(productionLine))
                throw new ArgumentException($"'{nameof(productionLine)}' cannot be null or empty", nameof(productionLine));

            Name = name.Trim();
            SerialNumber = serialNumber.Trim();
            ProductionLine = productionLine.Trim();
        }
    }
}
