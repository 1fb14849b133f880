/*
 * Checks that a scrap unit's barcode is stored trimmed, that a trimmed fragment of it finds the
 * unit both through IsScrapUnit and through a query, and that the unit can be deleted. The three
 * services in turn store the unit, then find and delete it, then confirm that it is gone.
 */
using IDEA.TestRuns.Services;
using static IDEA.TestRuns.DB.Tests.TestDatabase;

namespace IDEA.TestRuns.DB.Tests;

[Collection("Database")]
public class ScrapUnitTests
{
    [Fact]
    public void ScrapUnit_IsStoredTrimmed_FoundByAChunk_AndDeleted()
    {
        var barcode = Unique("SCRAP");
        // The fragment is the barcode's last eight characters, all taken from its random part.
        var chunk = barcode[^8..];
        using (var service = new TestRunDatabaseService())
        {
            service.CreateScrapUnit(new DateTime(2026, 2, 1), $"  {barcode} ");
            service.SaveContextChanges();
        }

        using (var service = new TestRunDatabaseService())
        {
            // The leading space shows that the lookup trims its argument and matches on part of
            // the barcode.
            Assert.True(service.IsScrapUnit($" {chunk}"));
            var found = Assert.Single(service.GetScrapUnits(new ScrapUnitQueryRequest(chunk)).MatchedScrapUnits);
            Assert.Equal(barcode, found.Barcode);
            service.DeleteScrapUnit(service.ScrapUnits.Find(found.Id));
            service.SaveContextChanges();
        }

        using (var service = new TestRunDatabaseService())
        {
            Assert.False(service.IsScrapUnit(chunk));
            // A barcode made only of whitespace is refused.
            Assert.Throws<ArgumentException>(() => service.CreateScrapUnit(DateTime.Now, " "));
        }
    }
}
