/*
 * Loads wage types (Lohnart rows) from the database and wraps each in a WageTypeItemViewModel for
 * picker lists, favorites first.
 */
using LeistungApp.Controllers.Database;
using LeistungApp.Models;
using LeistungApp.Views.RapportEdit.Pickers;

using System.Linq;
using System.Collections.Generic;

using Xamarin.Forms.Internals;

namespace LeistungApp.Controllers.Pickers
{
    /// <summary>
    /// Preserve keeps every member when the linker trims the app.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class PickerService : IPickerService
    {
        readonly IDatabaseService _databaseService;

        public PickerService(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        public IList<WageTypeItemViewModel> GetContinuousWageTypes()
        {
            // ToList runs the query inside the delegate, while the database semaphore is held; if
            // the call fails the method returns null, not an empty list.
            return _databaseService.RunInContext((sqlite) => {
                var results = sqlite.Table<Lohnart>()
                                    .Where(x => x.GRUPPE == 1)
                                    .OrderByDescending(x => x.IsFavorit);

                return results.Select(arg => new WageTypeItemViewModel(arg))
                              .ToList();
            });
        }

        public IList<WageTypeItemViewModel> GetAllWageTypes()
        {
            return _databaseService.RunInContext((sqlite) => {
                // Like the continuous list but also takes group 5; ordering descending on
                // IsFavorit puts true before false.
                var results = sqlite.Table<Lohnart>()
                                    .Where(x => x.GRUPPE == 1 || x.GRUPPE == 5)
                                    .OrderByDescending(x => x.IsFavorit);

                return results.Select(arg => new WageTypeItemViewModel(arg))
                              .ToList();
            });
        }
    }
}
