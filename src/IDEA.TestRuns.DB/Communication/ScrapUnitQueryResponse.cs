/*
 * Converts scrapped-unit entity rows into a serializable response. The constructor passes the list
 * to GetQueryResults, which builds one ScrapUnitQueryResult per Scrap in input order, copying only
 * Id, Barcode and StartTime.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;


namespace IDEA.TestRuns.DB
{
    [DataContract]
    public class ScrapUnitQueryResponse
    {
        [DataMember] public List<ScrapUnitQueryResult> MatchedScrapUnits { get; set; }


        public ScrapUnitQueryResponse()
        { }

        /// <summary>
        /// An empty list gives an empty MatchedScrapUnits rather than null; a null list throws.
        /// </summary>
        public ScrapUnitQueryResponse(List<Scrap> dbScrapUnits)
        {
            if (dbScrapUnits == null)
                throw new ArgumentNullException(nameof(dbScrapUnits));

            MatchedScrapUnits = GetQueryResults(dbScrapUnits);
        }

        private static List<ScrapUnitQueryResult> GetQueryResults(List<Scrap> dbScrapUnits)
        {
            List<ScrapUnitQueryResult> results = new List<ScrapUnitQueryResult>();
            // A null element makes the ScrapUnitQueryResult constructor throw, which aborts the
            // whole conversion.
            foreach (Scrap scrapUnit in dbScrapUnits)
            {
                results.Add(new ScrapUnitQueryResult(scrapUnit));
            }
            return results;
        }
    }

    [DataContract]
    public class ScrapUnitQueryResult
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public string Barcode { get; set; }
        [DataMember] public DateTime StartTime { get; set; }


        public ScrapUnitQueryResult()
        { }

        public ScrapUnitQueryResult(Scrap scrapUnit)
        {
            if (scrapUnit == null)
                throw new ArgumentNullException(nameof(scrapUnit));

            Id = scrapUnit.Id;
            Barcode = scrapUnit.Barcode;
            StartTime = scrapUnit.StartTime;
        }
    }
}
