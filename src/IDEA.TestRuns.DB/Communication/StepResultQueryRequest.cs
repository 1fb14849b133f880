/*
 * Names the test run whose step results are requested, serialized as a data contract.
 */
using System.Runtime.Serialization;

using IDEA.CommonModels;
using IDEA.CommonModels.Interfaces;

namespace IDEA.TestRuns.DB
{
    [DataContract]
    public class StepResultQueryRequest
    {
        [DataMember] public int TestRunId { get; set; }

        public StepResultQueryRequest()
        {}

    }
}
