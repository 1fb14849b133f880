/*
 * Converts database test-run entities into serializable query results, each carrying its tester as
 * a transport definition. The response constructor hands the run list to GetMatchedTestRuns, which
 * builds one TestRunQueryResult per run in input order. For each run it passes a tester definition
 * already built for that TesterId, so the result constructor falls back to the run's own Tester
 * only when it is called directly without one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using IDEA.CommonModels.TestRuns.Transport;
using IDEA.CommonModels.Tests;

namespace IDEA.TestRuns.DB
{
    [DataContract]
    public class TestRunQueryResponse
    {
        [DataMember] public List<TestRunQueryResult> MatchedTestRuns { get; set; }

        
        public TestRunQueryResponse()
        { }

        public TestRunQueryResponse(List<ServerTestRun> dbTestRuns)
        {
            if (dbTestRuns == null)
                throw new ArgumentNullException(nameof(dbTestRuns));

            MatchedTestRuns = GetMatchedTestRuns(dbTestRuns);
        }

        private static List<TestRunQueryResult> GetMatchedTestRuns(List<ServerTestRun> dbTestRuns)
        {
            List<TestRunQueryResult> results = new List<TestRunQueryResult>();
            // Caches one definition per TesterId so that runs sharing a tester share one object.
            // For runs with TesterId 3, 3, 5 only two definitions are built, and the second run
            // reuses the one made from the first run's Tester.
            Dictionary<int, TransportTesterDefinition> idToDefinition = new Dictionary<int, TransportTesterDefinition>();

            foreach (ServerTestRun testRun in dbTestRuns)
            {
                if (!idToDefinition.ContainsKey(testRun.TesterId))
                    idToDefinition.Add(testRun.TesterId, new TransportTesterDefinition(testRun.Tester));

                var tester = idToDefinition[testRun.TesterId];

                results.Add(new TestRunQueryResult(testRun, tester));
            }
            return results;
        }
    }

    [DataContract]
    public class TestRunQueryResult
    {
        [DataMember] public int Id { get; set; }
        [DataMember] public int TesterId { get; set; }
        [DataMember] public TransportTesterDefinition Tester { get; set; }
        [DataMember] public int Nest { get; set; }
        [DataMember] public bool Result { get; set; }
        [DataMember] public DateTime TestStart { get; set; }
        [DataMember] public double Duration { get; set; }
        [DataMember] public DateTime TestEnd { get; set; }
        [DataMember] public string Script { get; set; }
        [DataMember] public string SerialCode { get; set; }
        [DataMember] public string ErrorText { get; set; }


        public TestRunQueryResult()
        {
        }

        public TestRunQueryResult(ServerTestRun dbTestRun, TransportTesterDefinition tester = null)
        {
            if (dbTestRun == null)
                throw new ArgumentNullException(nameof(dbTestRun));

            // The run must get a tester from one source or the other; with both missing the result
            // could not fill Tester, so construction stops here.
            if (tester == null && dbTestRun.Tester == null)
                throw new InvalidOperationException("Could not find any tester to the given test run.");

            Id = dbTestRun.Id;
            TesterId = dbTestRun.TesterId;
            Nest = dbTestRun.Nest;
            Result = dbTestRun.Passed;
            TestStart = dbTestRun.StartTime;
            Duration = dbTestRun.DurationInSeconds;
            TestEnd = dbTestRun.EndTime;
            Script = dbTestRun.ScriptName;
            SerialCode = dbTestRun.SerialCode;
            ErrorText = dbTestRun.ErrorDetails;
            // A supplied tester takes precedence over the run's own navigation property.
            Tester = tester ?? new TransportTesterDefinition(dbTestRun.Tester);
        }
    }
}
