using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LeistungApp.Extentions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using QuareVio.Lib;

namespace LeistungApp.Views.RapportEdit.Pickers
{
    /// <summary>
    /// A wage type list to pick from. The page's parameter is the callback: it gets the chosen row,
    /// or null when the picker is cancelled, and the modal page closes.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class WageTypePickerViewModelBase : ViewModelBase<Action<WageTypeItemViewModel>>
    {
        private readonly IList<WageTypeItemViewModel> _allItems;
        private IList<WageTypeItemViewModel> _items;
        private string _searchText;
        private Action<WageTypeItemViewModel> _onSelected;
        private ICommand _selectCommand;
        private ICommand _cancelCommand;

        /// <summary>
        /// A null list (database error) shows an empty picker.
        /// </summary>
        protected WageTypePickerViewModelBase(IList<WageTypeItemViewModel> items)
        {
            _allItems = items ?? new List<WageTypeItemViewModel>();
            _items = _allItems;
        }

        public IList<WageTypeItemViewModel> Items
        {
            get => _items;
            private set => SetProperty(ref _items, value);
        }

        /// <summary>
        /// Filters on number and description, case-insensitively.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                if (SetProperty(ref _searchText, value))
                {
                    Items = string.IsNullOrWhiteSpace(value)
                        ? _allItems
                        : _allItems.Where(x => x.Model.LSTA.ToString().Contains(value, StringComparison.OrdinalIgnoreCase) ||
                                               x.Model.LSTA_BEZ.Contains(value, StringComparison.OrdinalIgnoreCase)).ToList();
                }
            }
        }

        public ICommand SelectCommand => _selectCommand ?? (_selectCommand = new Command<WageTypeItemViewModel>(Close));
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new Command(() => Close(null)));

        protected override void PrepareExecute(Action<WageTypeItemViewModel> parameter)
        {
            _onSelected = parameter;
        }

        private void Close(WageTypeItemViewModel item)
        {
            this.PopModalPage();
            _onSelected?.Invoke(item);
        }
    }
}
