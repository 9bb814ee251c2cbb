/*
 * Base class for cached master data rows: the selection flag lives only in memory, while the
 * favourite flag is stored as a column.
 */
using SQLite;
using QuareVio.Lib;

namespace LeistungApp.Models
{
    public class MasterDataItem : ViewModelBase
    {
        private bool _isSelected;

        private bool _isFavorit;

        [Ignore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public bool IsFavorit
        {
            get { return _isFavorit; }
            set { SetProperty(ref _isFavorit, value); }
        }
    }
}
