/*
 * Constructors for ServerTestRun: one creates an empty entity, the other copies an ITETestRun plus
 * the given ids into a new row without copying its step results.
 */
using System;
using IDEA.CommonModels.Interfaces;
using System.Collections.Generic;

namespace IDEA.TestRuns.DB
{
    public partial class ServerTestRun 
    {

        public ServerTestRun()
        {
           StepResults = new List<ServerStepResult>();
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so it sets StepResults itself; Id is -1
        /// unless newIdx is given.
        /// </summary>
        public ServerTestRun(ITETestRun basedOn, int testerId, int scriptId, int newIdx = -1)
        {
            if (basedOn == null)
                throw new ArgumentNullException(nameof(basedOn));

            Id = newIdx;
            TesterId = testerId;
            ScriptId = scriptId;

            Nest = basedOn.Nest;
            SerialCode = basedOn.SerialCode;
            StartTime = basedOn.StartTime;
            EndTime = basedOn.EndTime;
            DurationInSeconds = Math.Round(basedOn.DurationInSeconds, _durationDigitsToRound);
            Passed = basedOn.Passed;
  
            StepResults = new List<ServerStepResult>();

            // A blank or whitespace-only serial code is stored as null rather than as text.
            if (string.IsNullOrWhiteSpace(SerialCode))
                SerialCode = null;


        }

    }
}
