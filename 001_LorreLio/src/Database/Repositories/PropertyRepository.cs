/*
 * Each class here fixes the entity type of the shared generic repository base, so all of them read
 * and write their own model's SQLite table through the same connection from App.DBService. Most
 * add nothing, so their list, insert, update and delete behaviour is exactly the base behaviour,
 * including the soft-delete and archive filter in List. Two add members: one inserts many
 * inventory rows inside a single transaction, and one looks up an auto-sync record for a property
 * and user pair.
 */
using LorreLio.Database.Repositories;
using LorreLio.Interfaces;
using LorreLio.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorreLio.Database.Repositories
{
    /// <summary>
    /// The empty body is enough: the generic argument picks the table, and the interface exposes
    /// the inherited members.
    /// </summary>
    public class PropertyRepository : DbRepositoryBase<Models.Property>, IPropertyRepository
    {
    }
    public class ContactRepository : DbRepositoryBase<Models.PropertyContact>, IContactRepository
    {
    }
    public class RoomRepository : DbRepositoryBase<Models.PropertyRooms>, IRoomRepository
    {
    }
    public class RoomInventoryRepository : DbRepositoryBase<Models.PropertyRoomInventory>, IRoomInventoryRepository
    {
    }
    public class PropertyInventoryRepository : DbRepositoryBase<Models.PropertyInventory>, IPropertyInventoryRepository
    {
        /// <summary>
        /// Unlike the base Insert, no UUID is generated and OnComponentChanged is not raised, so
        /// callers must set each UUID themselves. An empty list still begins and commits an empty
        /// transaction.
        /// </summary>
        public void InsertBatch(List<PropertyInventory> entities)
        {
            SQLiteConnection connection = DBServ.Db;

            // The transaction makes the batch all-or-nothing: any failed row undoes every row
            // already written in this call.
            connection.BeginTransaction();
            try
            {
            foreach (PropertyInventory entity in entities)
            {
                // Group, Add, Update and Delete are SQL keywords, so they are double-quoted as
                // column names; prefixing the empty string turns a null text value into an empty
                // string rather than a null.
                connection.CreateCommand("INSERT INTO PropertyInventory (UUID,PropertyRoomId,Name,\"Group\",Selected,Condition,Cleanliness,\"Add\",\"Update\",\"Delete\",Archived) VALUES " +
                    "(?,?,?,?,?,?,?,?,?,?,?);",
                    entity.UUID.ToString(),
                    entity.PropertyRoomId.ToString(),
                    "" + entity.Name,
                    "" + entity.Group,
                    entity.Selected,
                    "" + entity.Condition,
                    "" + entity.Cleanliness,
                    entity.Add,
                    entity.Update,
                    entity.Delete,
                    entity.Archived).ExecuteNonQuery();
            }
            connection.Commit();
            }
            catch
            {
                // The exception is rethrown after rollback, so Close below runs only on the
                // success path.
                connection.Rollback();
                throw;
            }
            // Closes the connection returned by DBServ.Db after a successful commit.
            connection.Close();
        }
    }
    public class ReportRepository : DbRepositoryBase<Models.PropertyReport>, IReportRepository
    {
    }
    public class ReportItemConditionRepository : DbRepositoryBase<Models.PropertyReportItemCondition>, IReportInventoryConditionRepository
    {
    }
    public class ReportItemConditionPhotoRepository : DbRepositoryBase<Models.PropertyReportItemConditionPhotos>, IReportInventoryConditionPhotoRepository
    {
    }
    public class ReportWearAndTearRepository : DbRepositoryBase<Models.PropertyReportWearAndTear>, IReportWearAndTearRepository
    {
    }
    
    public class SignatureRepository : DbRepositoryBase<Signature>, ISignatureRepositoryRepository
    {
    }

    public class AppointmentRepository : DbRepositoryBase<Models.Appointment>, IAppointmentRepository { }

    public class RestrictedAccessFlagsRepository : DbRepositoryBase<Models.RestrictedAccessFlag>, IRestrictedAccessFlagsRepository { }

    public class UserRepository : DbRepositoryBase<Models.User>, IUserRepository { }

    public class ShortcutRepository : DbRepositoryBase<Models.Shortcut>, IShortcutRepository { }

    public class PropertyAutoSyncRepository : DbRepositoryBase<Models.PropertyAutoSync>, IPropertyAutoSyncRepository
    {
        /// <summary>
        /// Searches List(), so soft-deleted or archived records never match; returns null when no
        /// record has both the property id and the user id.
        /// </summary>
        public PropertyAutoSync GetByPropertyId(Guid id, Guid userId) => List().FirstOrDefault(entity => entity.PropertyUUID == id && entity.UserId == userId);
    }
}
