/*
 * Declares property sync between a remote API and local storage. It covers pulling full properties
 * or summaries, pushing changes back, and wiping or clearing local data. SyncToAPI's propertyId
 * defaults to null.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using LorreLio.Models;

namespace LorreLio.Interfaces.AppServices
{
    public interface ISyncService
    {
        Task<bool> GetFromAPI(List<System.Guid> propertyIds, bool localOnly = false);

        Task<bool> GetSummariesFromAPI(bool LocalOnly = false);

        Task<bool> GetSummariesFromLocal();

        Task<PropertyResponse> SyncToAPI(System.Guid? propertyId = null);

        Task<List<Property>> LoadFromLocal();

        void WipeOutDB();

        Task<bool> ClearLocalProperty(System.Guid propertyId);
    } 
}
