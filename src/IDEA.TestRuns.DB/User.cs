/*
 * Maps a user to the user table and also serves as a data contract, so id, name, access level and
 * password are all serialized.
 */
using IDEA.CommonModels;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IDEA.CommonModels.Interfaces;
using System.Security.Cryptography;

namespace IDEA.TestRuns.DB
{
    [Table("user")]
    [DataContract]
    public partial class ServerUser : ITEUser
    { 
        [Key]
        [DataMember]
        public int Id { get; set; }

        [Required]
        [StringLength(64)]
        [DataMember]
        public string Name { get; set; }

        [Required]
        [DataMember]
        [Column("access_level")]
        public WorkerUserLevel AccessLevel { get; set; }

        /// <summary>
        /// Up to 300 characters; this class stores the value without changing it.
        /// </summary>
        [Required]
        [StringLength(300)]
        [DataMember]
        public string Password { get; set; }
    }
}
