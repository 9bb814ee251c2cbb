using LeistungApp.Views.RapportEdit.Pickers;

using System.Collections.Generic;

namespace LeistungApp.Controllers.Pickers
{
    public interface IPickerService
    {
        /// <summary>
        /// Work wage types (group 1), favourites first.
        /// </summary>
        IList<WageTypeItemViewModel> GetContinuousWageTypes();

        /// <summary>
        /// Work and pause wage types (groups 1 and 5), favourites first.
        /// </summary>
        IList<WageTypeItemViewModel> GetAllWageTypes();
    }
}
