/*
 * Wraps a list of Appointment objects in a single container object.
 */
using System.Collections.Generic;

namespace LorreLio.Models
{
    public class AppointmentsResult
    {
        public List<Appointment> Appointments { get; set; }
    }
}
