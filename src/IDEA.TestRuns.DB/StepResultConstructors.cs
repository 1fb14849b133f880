/*
 * Builds a step-result entity from an ITEStepResult, linking it to a test run and step by id,
 * rounding the duration and shortening the details text to the length limit.
 */
using IDEA.CommonModels.Interfaces;
using System;
using System.Collections.Generic;
using System.Text;

namespace IDEA.TestRuns.DB
{
    public partial class ServerStepResult
    { 
        public ServerStepResult()
        { 
            // Starts Children empty so the collection is never null; the copying constructor
            // chains here to get the same.
            Children = new HashSet<ServerStepResult >();
        } 

        /// <summary>
        /// Id is -1 unless newIdx is given; a null basedOn throws before any field is set.
        /// </summary>
        public ServerStepResult(ITEStepResult basedOn, int testRunId, int stepId, int newIdx = -1)
            : this()
        {
            if (basedOn == null)
                throw new ArgumentNullException(nameof(basedOn));

            Id = newIdx;
            TestRunId = testRunId;
            StepId = stepId;

            Position = basedOn.Position;
            FailType = basedOn.FailType;
            Passed = basedOn.Passed;
            Details = GetValidDetailsText(basedOn.Details);
            Attempts = basedOn.Attempts;
            // Rounds to _durationDigitsToRound decimal places; with 4, for example, 1.234567
            // becomes 1.2346.
            DurationInSeconds = Math.Round(basedOn.DurationInSeconds, _durationDigitsToRound);
            StartTime = basedOn.StartTime;
            TimeoutCondition = basedOn.TimeoutCondition;
            MaxAttemptsCondition = basedOn.MaxAttemptsCondition;
        }



        private static string GetValidDetailsText(string rawDetails)
        {
            if (string.IsNullOrEmpty(rawDetails))
                return string.Empty;

            // Over-long text keeps its first _detailsMaxLength - 4 characters plus " ...", so the
            // result is exactly _detailsMaxLength long; with a limit of 10, a 15-character string
            // keeps 6 characters. Null or empty input gives an empty string.
            if (rawDetails.Length > _detailsMaxLength)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(rawDetails.Substring(0, _detailsMaxLength - 4));
                sb.Append(" ...");
                return sb.ToString();
            }
            return rawDetails;
        }
    }
}
