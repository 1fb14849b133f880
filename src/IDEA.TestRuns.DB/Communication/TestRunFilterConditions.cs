/*
 * Holds the filter criteria for test-run queries and is serializable as a data contract; every
 * criterion is optional.
 */
using IDEA.CommonModels.TestRuns.Transport;
using System.Runtime.Serialization;

namespace IDEA.TestRuns.DB
{
    [DataContract]
    public class TestRunFilterConditions
    {
        [DataMember] public TransportTesterDefinition Tester { get; set; }
        [DataMember] public string SerialCode { get; set; }
        [DataMember] public string ModelName { get; set; }
        [DataMember] public TestResultType ResultType { get; set; }

        /// <summary>
        /// A null barcode or model name is stored as an empty string, a null tester stays null, and
        /// ResultType defaults to Any.
        /// </summary>
        public TestRunFilterConditions(TransportTesterDefinition definition = null,
            string barcode = null, string modelName = null,
            TestResultType resultType = TestResultType.Any)
        {
            Tester = definition;
            ResultType = resultType;
            SerialCode = barcode ?? string.Empty;
            ModelName = modelName ?? string.Empty;
        }

        /// <summary>
        /// Builds a new instance on each read, so changing one copy never affects another: no
        /// tester, empty text filters, ResultType Any.
        /// </summary>
        public static TestRunFilterConditions DefaultTestRunConditions => new TestRunFilterConditions();
    }
}
