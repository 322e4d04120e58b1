/*
 * Resolves the wear-and-tear repository from the app container and refreshes its table columns.
 * Then, only when no "UpgradeNumber" setting is stored, it asks the repository to upgrade the
 * PropertyReportWearAndTear table with AdditionalCharge. If that reports a positive count, it
 * records "2" and shows a toast.
 */
using System.Collections.Generic;
using Autofac;
using LorreLio.Database.Repositories;
using LorreLio.Interfaces;

namespace LorreLio.Helpers
{
    public static class DatabaseUpdateHelper
    {
        public static void UpdateDatabase()
        {
            var repository = App._container.Resolve<IReportWearAndTearRepository>() as ReportWearAndTearRepository;

            repository.RefreshTableColumns();

            var upgrade = Settings.AppSettings.GetValueOrDefault("UpgradeNumber", (string)null);

            if(string.IsNullOrEmpty(upgrade))
            {
                var changed = repository.UpgradeDatabase("PropertyReportWearAndTear", "AdditionalCharge");

                // A result of zero leaves the setting empty, so the upgrade is attempted again on
                // the next call.
                if(changed>0)
                {
                    Settings.AppSettings.AddOrUpdateValue("UpgradeNumber", "2");

                    App.Dialogs.Toast("Database updated to version 2");
                }
            }
            else
            {
                int.Parse(upgrade);
            }
        }
    }
}
