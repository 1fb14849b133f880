using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using IDEA.CommonModels.Interfaces;
using IDEA.CommonModels.Tests;


namespace IDEA.TestRuns.DB
{
    [DataContract]
    public class StepResultQueryResponse
    {
        [DataMember] public List<StepQueryResult> StepResults { get; set; }

        public StepResultQueryResponse()
        {
        }

        public StepResultQueryResponse(List<ServerStepResult> dbStepResults)
        {
            if (dbStepResults == null)
                throw new ArgumentNullException(nameof(dbStepResults));

            StepResults = GetStepResults(dbStepResults);
        }

        private static List<StepQueryResult> GetStepResults(List<ServerStepResult> dbStepResults)
        {
            List<StepQueryResult> results = new List<StepQueryResult>();
            foreach (ServerStepResult step in dbStepResults)
            {
                results.Add(new StepQueryResult(step));
            }
            return results;
        }
    }

    public class StepQueryResult
    {
        /// <summary> DB based Id column  </summary>
        [DataMember] public int Id { get; set; }
        /// <summary> DB based parent Test Run column  </summary>
        [DataMember] public int TestRunId { get; set; }
        /// <summary> DB based parent step reference (resolved to step name) </summary>
        [DataMember] public string Step { get; set; }
        /// <summary> DB based parent method reference (resolved to method name) </summary>
        [DataMember] public string Method { get; set; }
        /// <summary> DB based Details column </summary>
        [DataMember] public string Details { get; set; }
        /// <summary> DB based parent state reference (resolved to state name) </summary>
        [DataMember] public string State { get; set; }
        /// <summary> DB based Start Time column </summary>
        [DataMember] public DateTime StartTime { get; set; }
        /// <summary> DB based Duration column </summary>
        [DataMember] public double Duration { get; set; }
        /// <summary> DB based Attempts column </summary>
        [DataMember] public int Attempts { get; set; }
        /// <summary> DB based Result column, indicating the result of the corresponding step </summary>
        [DataMember] public bool Result { get; set; }

        public StepQueryResult()
        {
        }

        public StepQueryResult(ServerStepResult dbStepResult)
        {
            if (dbStepResult == null)
                throw new ArgumentNullException(nameof(dbStepResult));

            Id = dbStepResult.Id;
            TestRunId = dbStepResult.TestRunId;
            Step = dbStepResult.StepName;
            Method = dbStepResult.MethodName;
            Details = dbStepResult.Details;
            State = dbStepResult.StateName;
            StartTime = dbStepResult.StartTime;
            Duration = dbStepResult.DurationInSeconds;
            Attempts = dbStepResult.Attempts;
            Result = dbStepResult.Passed;
        }
    }
}
