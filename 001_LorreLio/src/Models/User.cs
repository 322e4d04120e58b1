using LorreLio.Database;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace LorreLio.Models
{
    /// <summary>
    /// The signed-in account: stored locally and sent to and from the user endpoints. Members that
    /// are objects or lists are [Ignore]d, so they are not columns and come only from JSON.
    /// </summary>
    public class User : BaseEntity, IEntity
    {
        [PrimaryKey, NotNull]
        public Guid? UUID { get; set; } = null;
        public string Email { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        string fullName;
        /// <summary>
        /// The server sends it; without it, first and last name joined.
        /// </summary>
        public string FullName { get => fullName ?? $"{FirstName} {LastName}".Trim(); set => fullName = value; }
        public string GroupName { get; set; }
        public string AgencyName { get; set; }
        public string MobileNumber { get; set; }
        /// <summary>
        /// A URL, or the local image key "UserPhotoImage" / "UserHeaderImage" until uploaded.
        /// </summary>
        public string PhotoUrl { get; set; }
        public string HeaderUrl { get; set; }
        public string HeaderText { get; set; }
        public string Disclaimer { get; set; }
        public bool IsAgent { get; set; }
        public UserType UserType { get; set; }
        public bool ShortcutsEnabled { get; set; }

        [Ignore]
        public UserStatus Status { get; set; }
        [Ignore]
        public Location CurrentLocation { get; set; }
        [Ignore]
        public NotificationTags NotificationTags { get; set; }
        [Ignore]
        public List<PropertyInventory> Inventory { get; set; }
        /// <summary>
        /// Client side only: the properties added on this device.
        /// </summary>
        [Ignore, JsonIgnore]
        public List<Property> Properties { get; set; }
    }

    public class UserStatus
    {
        public Status ActiveStatus { get; set; }
        public DateTime? LastUpdated { get; set; }
    }

    /// <summary>
    /// Reply of the user endpoints; names follow the JSON field names.
    /// </summary>
    public class UserResponse
    {
        public bool success { get; set; }
        public List<string> errors { get; set; }
        public User ReturnedUser { get; set; }
    }
}
