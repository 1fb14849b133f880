/*
 * Wraps full test-run query results for serialization: each CompleteTestRunQueryResult pairs one
 * test run with its step results, and FullTestRunQueryResponse carries a list of those pairs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace IDEA.TestRuns.DB
{
    [DataContract]
    public class CompleteTestRunQueryResult
    {
        [DataMember] public TestRunQueryResult TestRun { get; set; }
        [DataMember] public StepResultQueryResponse StepResults { get; set; }
    }

    [DataContract]
    public class FullTestRunQueryResponse
    {
        [DataMember] public List<CompleteTestRunQueryResult> Results { get; set; }

        /// <summary>
        /// Left empty for data-contract deserialization, so Results stays null until it is
        /// assigned.
        /// </summary>
        public FullTestRunQueryResponse()
        {
        }

        public FullTestRunQueryResponse(List<CompleteTestRunQueryResult> results)
        {
            // A null list throws; an empty list is accepted.
            Results = results ?? throw new ArgumentNullException(nameof(results));
        }
    }
}
