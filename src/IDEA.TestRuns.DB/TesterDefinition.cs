/*
 * Maps a tester to the tester table. Its name, serial number and production line are each required
 * and length-limited, and it holds the test runs linked to it.
 */
using IDEA.CommonModels.Interfaces;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace IDEA.TestRuns.DB
{
    [Table("tester")]
    public partial class Tester : ITesterDefinition
    {
        /// <summary>
        /// Public limits used by the StringLength attributes below, so other code can check values
        /// against the same lengths.
        /// </summary>
        public const int NameMaxLength = 100;
        public const int SerialNumberMaxLength = 50;
        public const int ProductionLineMaxLength = 20;

        public int Id { get; set; }

        [Required]
        [StringLength(NameMaxLength)]
        public string Name { get; set; }

        [Required]
        [StringLength(SerialNumberMaxLength)]
        public string SerialNumber { get; set; }

        [Required]
        [StringLength(ProductionLineMaxLength)]
        public string ProductionLine { get; set; }

        /// <summary>
        /// The inverse side of ServerTestRun.Tester.
        /// </summary>
        public virtual ICollection<ServerTestRun> TestRuns { get; set; }
    }
}
