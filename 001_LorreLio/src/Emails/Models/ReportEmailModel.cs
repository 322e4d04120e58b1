/*
 * Plain data holder for the values of a report email, with settable properties and no behaviour.
 */
using System;

namespace LorreLio.Emails.Models
{
    public class ReportEmailModel
    {
        public string PropertyAddress { get; set; }
        public string ContactNames { get; set; }
        public string ReportType { get; set; }
        public DateTime dateOfReport { get; set; }
        public string ReportUrl { get; set; }
        public string Sender { get; set; }
    }
}
