/*
 * A page built in code that lets the user search a list and pick one wage-type entry. The cancel
 * toolbar item, the search text, and the list's items bind to the view model by property name.
 * Tapping a row sends the row to the view model's SelectCommand.
 */
using System;
using LeistungApp.Localization;
using LeistungApp.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LeistungApp.Views.RapportEdit.Pickers
{
    /// <summary>
    /// Modal list of wage types; onSelected gets the tapped row, or null on cancel.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class WageTypePickerPage : BaseContentPage<Action<WageTypeItemViewModel>>
    {
        /// <summary>
        /// Uses the shared view model from ViewModelLocator. The protected constructor lets a
        /// subclass pass a different WageTypePickerViewModelBase.
        /// </summary>
        public WageTypePickerPage(Action<WageTypeItemViewModel> onSelected)
            : this(ViewModelLocator.WageTypePickerViewModel, onSelected)
        {
        }

        protected WageTypePickerPage(WageTypePickerViewModelBase viewModel, Action<WageTypeItemViewModel> onSelected)
            : base(onSelected)
        {
            Title = AppResources.TitleChooseWageType;

            var cancelItem = new ToolbarItem { Text = AppResources.ButtonCancel };
            cancelItem.SetBinding(MenuItem.CommandProperty, nameof(WageTypePickerViewModelBase.CancelCommand));
            ToolbarItems.Add(cancelItem);

            var searchBar = new SearchBar { Placeholder = AppResources.PlaceholderSearch };
            // SearchBar.Text binds two-way by default, so typing updates SearchText.
            searchBar.SetBinding(SearchBar.TextProperty, nameof(WageTypePickerViewModelBase.SearchText));

            var listView = new ListView
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    var cell = new TextCell();
                    // The compiler does not check these string paths, so each item must expose
                    // Model with LSTA_BEZ as its text and LSTA as its detail.
                    cell.SetBinding(TextCell.TextProperty, "Model.LSTA_BEZ");
                    cell.SetBinding(TextCell.DetailProperty, "Model.LSTA");
                    return cell;
                })
            };
            listView.SetBinding(ListView.ItemsSourceProperty, nameof(WageTypePickerViewModelBase.Items));
            // The handler calls the view model captured here, not whatever is in BindingContext,
            // and passes the tapped item as the command parameter.
            listView.ItemTapped += (sender, e) => viewModel.SelectCommand.Execute(e.Item);

            Content = new StackLayout { Children = { searchBar, listView } };

            // Set last: it runs the prepare command, which hands onSelected to the view model.
            BindingContext = viewModel;
        }
    }
}
