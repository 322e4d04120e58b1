/*
 * Enumerates app pages; members take values from 0 in order, so Home is the default and inserting
 * or reordering shifts later numbers.
 */
namespace LorreLio.Interfaces
{
    public enum Pages
    {
        Home,
        Dashboard,
        Login,
        Profile,
        PropertyDetails,
        AddProperty,
        EditProperty,
        AddRoom,
        EditRoom,
        AddContact,
        EditContact,
        CheckIn,
        CheckOut,
        Inspection,
        WearAndTear,
        ReportPage,
        Shortcuts,
        Settings,
        WearAndTearImages,
        EmailReportPage
    }
}
