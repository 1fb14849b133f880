/*
 * Provides constructors, copying and equality for ServerUser.
 */
using System;
using IDEA.CommonModels;
using IDEA.CommonModels.Interfaces;

namespace IDEA.TestRuns.DB
{
    public partial class ServerUser : IEquatable<ITEUser>
    { 
        public ServerUser()
        { }


        /// <summary>
        /// Id is -1 unless newUserIdx is given.
        /// </summary>
        public ServerUser(string name, string password, WorkerUserLevel accessLevel, int newUserIdx = -1)
            : this()
        {
            Id = newUserIdx;
            AccessLevel = accessLevel;
            Name = name;
            Password = password;
        }

        public ServerUser(ITEUser basedOn)
        {
            SetData(basedOn);
        }

        /// <summary>
        /// Overwrites all four fields, Id included; the copy constructor and Clone both go through
        /// here.
        /// </summary>
        public void SetData(ITEUser basedOn)
        {
            Id = basedOn.Id;
            AccessLevel = basedOn.AccessLevel;
            Name = basedOn.Name;
            Password = basedOn.Password;
        }

        /// <summary>
        /// Returns a new ServerUser with the same field values; the strings are shared, not
        /// duplicated.
        /// </summary>
        public object Clone()
        {
            return new ServerUser(this);
        }

        /// <summary>
        /// Id is not compared, so users with different ids but the same access level, name and
        /// password are equal; null gives false.
        /// </summary>
        public bool Equals(ITEUser other)
        {
            return other != null &&
                   AccessLevel.Equals(other.AccessLevel) &&
                   string.Equals(Name, other.Name) &&
                   string.Equals(Password, other.Password);
        }
    }
}
