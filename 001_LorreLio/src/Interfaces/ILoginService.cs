/*
 * Declares asynchronous login, registration and user update calls, and each one reports its
 * outcome as a bool.
 */
using System.Threading.Tasks;
using LorreLio.Models;

namespace LorreLio.Interfaces
{
    public interface ILoginService
    {
        Task<bool> LoginAsync(string user, string pass);
        Task<bool> RegisterAsync(User user);

        Task<bool> UpdateUser(User user);
    }
}
