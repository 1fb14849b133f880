/*
 * Describes a serializable test-run query: an optional date range plus filter conditions.
 */
using System;
using System.Runtime.Serialization;
using IDEA.CommonModels.Tests;
using IDEA.CommonModels.TestRuns.Transport;

namespace IDEA.TestRuns.DB
{
    [DataContract]
    public class TestRunQueryRequest
    {
        [DataMember] public DateTime? DateTo { get; set; }
        [DataMember] public DateTime? DateFrom { get; set; }

        [DataMember] public TestRunFilterConditions ComplexConditions { get; set; }


        public TestRunQueryRequest()
        {
        }

        public TestRunQueryRequest(DateTime dateFrom, DateTime dateTo,
            TestRunFilterConditions complexConditions = null)
        {
            DateTo = dateTo;
            DateFrom = dateFrom;

            // A missing filter is replaced by the default conditions, so ComplexConditions is
            // non-null after this constructor; the parameterless one leaves it null.
            if (complexConditions == null)
                complexConditions = TestRunFilterConditions.DefaultTestRunConditions;
            ComplexConditions = complexConditions;
        }
    }
}
