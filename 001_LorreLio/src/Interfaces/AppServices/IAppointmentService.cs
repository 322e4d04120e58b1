/*
 * Declares the appointment operations the app relies on. Fetching remote appointments and clearing
 * local ones are asynchronous. Local queries that combine appointments with property data are
 * synchronous.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using LorreLio.Models;
using System.Net.Http;
using LorreLio.Helpers;

namespace LorreLio.Interfaces.AppServices
{
    public interface IAppointmentService
    {
       Task<IEnumerable<Appointment>> GetRemoteAppointments();
       Task<bool> ClearLocalAppointments();
       List<AppointmentSummaryViewModel> GetLocalAppointmentsWithPropertyData();

        List<Guid> GetpropertiesWithUpcomingAppointmentOrHaveSyncFlagGuids();
        List<Property> GetpropertiesWithUpcomingAppointmentOrHaveSyncFlag();

    }
}
