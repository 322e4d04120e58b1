/*
 * Declares the property operations: loading properties for a list of Guids, summaries of active
 * and archived properties, and batch add/update, archive and report sending. The batch add/update,
 * archive and report-sending calls answer with a PropertyResponse.
 */
using LorreLio.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorreLio.Models;
using System.Net.Http;

namespace LorreLio.Interfaces.AppServices
{
    public interface IPropertyService
    { 
        Task<List<Property>> Get(List<Guid> propertyIds);
        Task<List<PropertySummaryViewModel>> GetSummaries();
        Task<PropertyResponse> AddUpdateProperty(List<Property> prop);
        Task<PropertyResponse> SendReport(string id, string to, string cc, string subject, string body, bool includeCompanyLogo);
        Task<PropertyResponse> ArchiveProperties(List<Property> prop);
        Task<List<PropertySummaryViewModel>> GetArchivedSummaries();
    }
}
