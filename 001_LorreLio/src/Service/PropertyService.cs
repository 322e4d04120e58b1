/*
 * Sends property requests through the injected REST client and hands back the server's typed
 * replies. Lists are serialized to JSON and posted to fixed endpoints. Summaries are fetched with
 * GET. The add, archive and report methods turn any exception into a failed PropertyResponse with
 * a user-facing message. Get and the summary methods let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;
using LorreLio.Models;
using LorreLio.Service;
using Newtonsoft.Json;
using ContractResolver = LorreLio.ContractResolver;
using SummaryModel= LorreLio.Models.PropertySummaryViewModel;

namespace LorreLio.Service
{
    public class PropertyService : IPropertyService
    {
        /// <summary>
        /// Set only by the constructor in the code shown; every request in this class goes through
        /// it.
        /// </summary>
        IRestService Rest
        {
            get;
            set;
        }
        public PropertyService(IRestService _rest)
        {
            Rest = _rest;
        }

        public async Task<List<Property>> Get(List<Guid> propertyIds)
        {
            // The ids become a JSON array body, so two ids are sent as a two-element array of GUID
            // strings.
            var propIds = JsonConvert.SerializeObject(propertyIds);
            return await Rest.PostClient<List<Property>>("api/property/getv2", propIds);
        }

        public async Task<List<SummaryModel>> GetSummaries()
        {
            // Unlike the write methods, this has no try block, so client failures reach the caller
            // unchanged.
            return await Rest.GetClient<List<SummaryModel>>("api/property/getsummariesv2", "");
        }

        public async Task<List<SummaryModel>> GetArchivedSummaries()
        {
            return await Rest.GetClient<List<SummaryModel>>("api/property/getarchivedsummariesv2", "");
        }

        public async Task<PropertyResponse> AddUpdateProperty(List<Property> prop)
        {
            try
            {
                // ReferenceLoopHandling.Ignore skips a member that points back to an object
                // already being written, instead of letting Json.NET throw on the loop.
                var request = JsonConvert.SerializeObject(prop, Formatting.None, new JsonSerializerSettings
                {
                    ContractResolver = new ContractResolver.IgnoreByteArrayResolver(),
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                });
                var result = await Rest.PostClient<PropertyResponse>("api/property/addv2", request);
                // Overwrites whatever the server sent with the count sent, so posting 3 properties
                // yields 3; a null result throws here and becomes the unknown-issue response.
                result.NumberOfLocalProperties = prop.Count();
                return result;
            }
            catch (OperationCanceledException)
            {
                // HttpClient timeouts surface as TaskCanceledException, an
                // OperationCanceledException, so they get the network message rather than the
                // general one.
                return new PropertyResponse{ Errors = "There was a network error during sync. Please try again.", Success = false};
            }
            catch (Exception)
            {
                return new PropertyResponse { Errors = "There was an unknown issue during sync. Please try again. If the problem persists, try reinstalling the app.", Success = false };
            }

        }

        public async Task<PropertyResponse> ArchiveProperties(List<Property> prop)
        {
            try
            {
                // Uses default settings, so a reference loop throws and returns the unknown-issue
                // response; NumberOfLocalProperties keeps the server's value.
                var propertyString = JsonConvert.SerializeObject(prop);
                var result = await Rest.PostClient<PropertyResponse>("api/property/archive", propertyString);
                return result;
            }
            catch (OperationCanceledException)
            {
                return new PropertyResponse { Errors = "There was a network error during sync. Please try again.", Success = false };
            }
            catch (Exception)
            {
                return new PropertyResponse { Errors = "There was an unknown issue during sync. Please try again. If the problem persists, try reinstalling the app.", Success = false };
            }
        }

        public async Task<PropertyResponse> SendReport(string id, string to, string cc, string subject, string body, bool includeCompanyLogo)
        {
            try
            {
                // Everything travels in the query string with an empty body; each value is escaped
                // with null sent as empty, so "A & B" becomes A%20%26%20B, and the flag appends as
                // True or False.
                var result = await Rest.PostClient<PropertyResponse>(string.Concat("api/property/sendreport?id=", Uri.EscapeDataString(id ?? string.Empty), "&to=", Uri.EscapeDataString(to ?? string.Empty), "&cc=", Uri.EscapeDataString(cc ?? string.Empty), "&subject=", Uri.EscapeDataString(subject ?? string.Empty), "&body=", Uri.EscapeDataString(body ?? string.Empty), "&includeCompanyLogo=", includeCompanyLogo), "");
                return result;
            }
            catch (OperationCanceledException)
            {
                return new PropertyResponse { Errors = "There was a network error when sending the report. Please try again.", Success = false };
            }
            catch (Exception)
            {
                return new PropertyResponse { Errors = "There was an unknown issue sending the report. Please try again.", Success = false };
            }
        }
    }
}
