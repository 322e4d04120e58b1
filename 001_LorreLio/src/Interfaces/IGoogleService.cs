/*
 * Declares the Google lookups as typed calls: GetClient<T> takes a resource and an optional JSON
 * request (empty by default), and the other lookups work from address strings or a
 * LocationWithAddress.
 */
using System.Threading.Tasks;
using LorreLio.Models;
using LorreLio.Models.Google;
using LorreLio.ViewModels;

namespace LorreLio.Interfaces
{
    /// <summary>
    /// Google Maps lookups: geocoding both ways, travel time, address suggestions and routes.
    /// </summary>
    public interface IGoogleService
    {
        Task<T> GetClient<T>(string resource, string jsonRequest = "");
        Task<string> GetAddressFromPoint(LocationWithAddress position);
        Task<LocationWithAddress> GetPointFromAddress(string address);
        Task<string> GetEtaAsync(string FromAddress, string ToAddress);
        Task<GoogleAddresses> GetAddressesAsync(string search);
        Task<WayPoints> GetWayPointsAsync(string FromAddress, string ToAddress);
        AddressSearchViewModel GetAddressSearchViewModel();
    }
}
