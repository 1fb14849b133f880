/*
 * Checks tester registration and lookup. A definition whose name differs only by case or
 * surrounding spaces, whose serial differs only by case and whose production line differs resolves
 * to the already registered tester. It also checks filtering by production line, name and serial,
 * deletion, and that a taken name with another serial is kept as is unless name validation is
 * asked for, which appends a counter.
 */
using IDEA.CommonModels.TestRuns.Transport;
using IDEA.Databases.Models;
using IDEA.TestRuns.Services;

namespace IDEA.TestRuns.DB.Tests;

[Collection("Database")]
public class TesterTests
{
    [Fact]
    public void Tester_IsRegisteredOnce_FoundFilteredAndDeleted()
    {
        var definition = TestDatabase.NewTester();
        int id;
        using (var service = new TestRunDatabaseService())
        {
            var tester = service.GetOrRegisterTester(definition);
            // A freshly registered tester has no runs.
            Assert.Empty(tester.TestRuns);
            id = tester.Id;
            service.SaveContextChanges();
        }

        using (var service = new TestRunDatabaseService())
        {
            var sameTester = new TransportTesterDefinition
            {
                Name = $" {definition.Name.ToUpperInvariant()} ", SerialNumber = definition.SerialNumber.ToLowerInvariant(), ProductionLine = "any"
            };
            // Case, padding and production line differ, yet the same Id comes back.
            Assert.Equal(id, service.GetOrRegisterTester(sameTester).Id);
            Assert.True(service.ContainsTester(definition));
            Assert.Equal(id, Assert.Single(service.GetTesters(productionLine: definition.ProductionLine)).Id);
            Assert.Equal(id, Assert.Single(service.GetTesters(definition.Name, serialNumber: definition.SerialNumber)).Id);
            Assert.Empty(service.GetTesters(definition.Name, serialNumber: "other"));
            service.DeleteTester(service.GetTester(definition));
            service.SaveContextChanges();
        }

        using (var service = new TestRunDatabaseService())
            Assert.False(service.ContainsTester(definition));
    }

    [Fact]
    public void TesterWithATakenNameAndAnotherSerial_IsKeptByDefault_AndRenamedWhenAskedForAValidName()
    {
        var first = TestDatabase.NewTester();
        // Both share the first tester's name while NewTester gives each its own serial.
        var second = TestDatabase.NewTester(first.Name);
        var third = TestDatabase.NewTester(first.Name);
        int secondId;
        using (var service = new TestRunDatabaseService())
        {
            service.GetOrRegisterTester(first);
            secondId = service.GetOrRegisterTester(second).Id;
            // With ValidateName the clashing name gets the suffix " (1)".
            Assert.Equal($"{first.Name} (1)", service.GetOrRegisterTester(third, new DbNameAddConditions { ValidateName = true }).Name);
            service.SaveContextChanges();
        }

        using (var service = new TestRunDatabaseService())
        {
            Assert.Equal(secondId, service.GetOrRegisterTester(second).Id);
            // Two testers share the name: the first and second; the third was renamed.
            Assert.Equal(2, service.GetTesters(first.Name).Count);
        }
    }
}
