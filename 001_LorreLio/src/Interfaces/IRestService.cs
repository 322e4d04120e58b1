/*
 * Generic contract for one call per HTTP verb. Each call takes a resource and an optional JSON
 * request string and resolves to a T; baseUrl returns a Uri.
 */
using System.Threading.Tasks;
using System;

namespace LorreLio.Interfaces
{
    public interface IRestService
    {
        Task<T> GetClient<T>(string resource, string jsonRequest = "");

        Task<T> PostClient<T>(string resource, string jsonRequest = "");

        Task<T> PutClient<T>(string resource, string jsonRequest = "");

        Task<T> DeleteClient<T>(string resource, string jsonRequest = ""); 

        Uri baseUrl(); 
    }
}
