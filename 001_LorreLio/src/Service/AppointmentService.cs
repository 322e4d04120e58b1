/*
 * Downloads appointments from the remote API into the local appointment repository, pairs stored
 * appointments with the in-memory property summaries for display, and picks the properties that
 * need syncing. GetRemoteAppointments replaces the local table only after a download returns a
 * list; being offline, a cancellation or any exception yields null and leaves stored data alone.
 * Both "upcoming or sync flag" methods apply the same two filters: appointments starting within
 * the next 24 hours, and the current user's auto-sync records flagged NeedsSync or AutoSync. One
 * returns UUIDs taken from App.PropertySummaries, the other full Property rows from the property
 * repository.
 */
using LorreLio.Helpers;
using LorreLio.Interfaces;
using LorreLio.Interfaces.AppServices;
using LorreLio.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorreLio.Service
{
    public class AppointmentService : IAppointmentService
    {
        private IRestService Rest { get; set; }
        private IAppointmentRepository appointmentRepository { get; set; }
        private IPropertyRepository propertyRepository { get; set; }
        private IPropertyAutoSyncRepository propertyAutoSyncRepository { get; set; }

        public AppointmentService(
            IRestService _rest,
            IAppointmentRepository _appointmentRepository,
            IPropertyRepository _propertyRepository,
            IPropertyAutoSyncRepository _propertyAutoSyncRepository
            )
        {
            Rest = _rest;
            appointmentRepository = _appointmentRepository;
            propertyRepository = _propertyRepository;
            propertyAutoSyncRepository = _propertyAutoSyncRepository;
        }

        public async Task<IEnumerable<Appointment>> GetRemoteAppointments()
        {
            // When offline, control skips straight to the final return null, and no request is
            // made.
            if (NetworkHelpers.IsInternetConnection("You are currently offline."))
            {
                try
                {
                    var result = await Rest.GetClient<AppointmentsResult>("api/appointmentsapi/getappointments", "");
                    // The local table is wiped only after the download succeeds, so a failed fetch
                    // keeps the previous appointments.
                    // A reply without the list (a refused token's, say) is a failed fetch too.
                    if (result.Appointments == null)
                        return null;
                    appointmentRepository.DeleteAll();
                    foreach (var appointment in result.Appointments)
                    {
                        appointmentRepository.Insert(appointment);
                    }
                    return result.Appointments;
                }
                catch (OperationCanceledException)
                {
                    // Cancellation, other errors and being offline all return null, so callers
                    // cannot tell the cause apart.
                    return null;

                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }

        public List<AppointmentSummaryViewModel> GetLocalAppointmentsWithPropertyData()
        {
            var appointmentSummaries = new List<AppointmentSummaryViewModel>();
            foreach (var appointment in appointmentRepository.List().ToList())
            {
                // Appointments whose PropertyId matches no loaded summary are dropped from the
                // result, not shown without property data.
                var property = App.PropertySummaries.FirstOrDefault(p => p.Id == appointment.PropertyId);
                if (property != null)
                {
                    appointmentSummaries.Add(new AppointmentSummaryViewModel(appointment, property));
                }
            }

            return appointmentSummaries;
        }

        public async Task<bool> ClearLocalAppointments()
        {
            // The delete runs on a thread-pool thread and the task always yields true; an
            // exception from DeleteAll surfaces when the task is awaited.
            return await Task.Run(() =>
            {
                appointmentRepository.DeleteAll();
                return true;
            });
        }

        public List<Guid> GetpropertiesWithUpcomingAppointmentOrHaveSyncFlagGuids()
        {
            // Both bounds are exclusive and DateTime.Now is read per element. For example, at
            // 09:00 an appointment at 11:00 with PropertyId 7 qualifies, and one starting exactly
            // 09:00 the next day does not.
            var appointmentsNeedingPropSync = appointmentRepository.List()
               .Where(a => a.From > DateTime.Now && a.From < DateTime.Now.AddDays(1))
               .Select(a => a.PropertyId).ToList();

            var propertiesMarkedAsAutoSync = propertyAutoSyncRepository.List()
                .Where(p => p.UserId == App.User.UUID && (p.NeedsSync || p.AutoSync))
                .Select(p => p.PropertyUUID)
                .ToList();

            return App.PropertySummaries
                .Where(p => appointmentsNeedingPropSync.Contains(p.Id ?? -1) || propertiesMarkedAsAutoSync.Contains(p.PropUUID.Value))
                .Select(p => p.PropUUID.Value)
                .ToList();
        }
        public List<Property> GetpropertiesWithUpcomingAppointmentOrHaveSyncFlag()
        {
            var appointmentsNeedingPropSync = appointmentRepository.List()
                .Where(a => a.From > DateTime.Now && a.From < DateTime.Now.AddDays(1))
                .Select(a => a.PropertyId).ToList();

            var propertiesMarkedAsAutoSync = propertyAutoSyncRepository.List()
                .Where(p => p.UserId == App.User.UUID && (p.NeedsSync || p.AutoSync))
                .Select(p => p.PropertyUUID)
                .ToList();

            // This applies the same selection as the UUID variant, but to repository rows,
            // matching on Id and UUID.
            return propertyRepository.List().Where(p => appointmentsNeedingPropSync.Contains(p.Id ?? -1) || propertiesMarkedAsAutoSync.Contains(p.UUID.Value)).ToList();
        }
    }
}
