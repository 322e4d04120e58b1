using System.Collections.Generic;
using System.Threading.Tasks;
using LorreLio.Models;
using LorreLio.Service;

namespace LorreLio.Interfaces
{
    /// <summary>
    /// Driver and location calls to the back end, plus the distance between two coordinates.
    /// </summary>
    public interface IMapService
    {
        Task<List<User>> GetDriversAsync();
        Task<LocationResponse> UpdateLocation(Location loc);
        Task<Location> GetLocation(string driverId);
        double Distance(double lat1, double lon1, double lat2, double lon2, MapService.DistanceUnit unit = MapService.DistanceUnit.Miles);
    }
}
