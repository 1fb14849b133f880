using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IDEA.CommonModels.Interfaces;

namespace IDEA.TestRuns.DB
    {
    /// <summary>
    /// Represents a database entity for storing scrap data.
    /// </summary>
    [Table("scrap")]
    public class Scrap : IKeyData, ICloneable
        {
        /// <summary>
        /// Gets or sets the auto-incrementing unique identifier for the scrap item.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the start time of the scrap event.
        /// </summary>
        [Column("Start_time", TypeName = "datetime")]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets the barcode associated with the scrap item.
        /// The barcode must not be null and has a maximum length of 300 characters.
        /// </summary>
        [Required]
        [StringLength(300)]
        public string Barcode { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Scrap"/> class.
        /// </summary>
        public Scrap()
            {
            }

        /// <summary>
        /// Initializes a new instance of the <see cref="Scrap"/> class.
        /// </summary>
        /// <param name="dateTime">The date and time of the scrap event.</param>
        /// <param name="barcode">The barcode associated with the scrap item.</param>
        /// <param name="newScrapIdx">The unique identifier for the scrap item. Default is -1.</param>
        /// <exception cref="ArgumentException">Thrown when <paramref name="barcode"/> is null or whitespace.</exception>
        public Scrap(DateTime dateTime, string barcode, int newScrapIdx = -1)
            {
            if (string.IsNullOrWhiteSpace(barcode))
                {
                throw new ArgumentException($"'{nameof(barcode)}' cannot be null or whitespace.", nameof(barcode));
                }

            this.StartTime = dateTime;
            this.Barcode = barcode;
            Id = newScrapIdx;
            }


        /// <summary>
        /// Initializes a new instance of the <see cref="Scrap"/> class by copying properties from an existing instance.
        /// </summary>
        /// <param name="basedOn">The instance to copy from.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="basedOn"/> is <c>null</c>.</exception>
        public Scrap(Scrap basedOn)
            {
            if (basedOn == null)
                {
                throw new ArgumentNullException(nameof(basedOn));
                }

            this.Id = basedOn.Id;
            this.Barcode = basedOn.Barcode;
            this.StartTime = basedOn.StartTime;
            }

        /// <summary>
        /// Creates a copy of the current <see cref="Scrap"/> instance.
        /// </summary>
        /// <returns>A new instance of <see cref="Scrap"/> that is a copy of this instance.</returns>
        public object Clone()
            {
            return new Scrap(this);
            }
        }
    }
