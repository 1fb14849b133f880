using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IDEA.CommonModels.Interfaces;

namespace IDEA.TestRuns.DB
    {
    /// <summary>
    /// Represents a database entity for a method used in server-side operations.
    /// Implements both <see cref="INameData"/> and <see cref="IKeyData"/> interfaces.
    /// </summary>
    [Table("method")]
    public class ServerMethod : INameData, IKeyData
        {
        #region Properties

        /// <summary>
        /// Gets or sets the unique identifier for this method.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name of this method. Cannot be null and must not exceed 300 characters.
        /// </summary>
        [Required]
        [StringLength(300)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the collection of steps associated with this method.
        /// May be <c>null</c> if only method data is loaded from the database.
        /// </summary>
        public virtual ICollection<ServerStep> Steps { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerMethod"/> class.
        /// </summary>
        public ServerMethod()
            {
            Steps = new HashSet<ServerStep>();
            }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerMethod"/> class.
        /// </summary>
        /// <param name="name">The name of the method.</param>
        /// <param name="index">The unique identifier for this method.</param>
        public ServerMethod(string name, int index = -1)
            : this()
            {
            Id = index;
            Name = name;
            }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Determines whether the specified <see cref="INameData"/> object is equal to this instance.
        /// </summary>
        /// <param name="nameData">The object to compare.</param>
        /// <returns><c>true</c> if equal; otherwise, <c>false</c>.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="nameData"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">Thrown if <paramref name="nameData"/> has a null or whitespace name.</exception>
        public bool Equals(INameData nameData)
            {
            if (nameData == null)
                {
                throw new ArgumentNullException(nameof(nameData));
                }
            if (string.IsNullOrWhiteSpace(nameData.Name))
                {
                throw new ArgumentException($"'{nameof(nameData.Name)}' cannot be null or whitespace.", nameof(nameData));
                }

            return string.Equals(nameData.Name.Trim(), this.Name.Trim(), StringComparison.Ordinal);
            }
        #endregion Methods
        }
    }
