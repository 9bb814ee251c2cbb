/*
 * Edits one employee's time entries within a report, shown as a list of item view models. Prepare
 * stores the report and employee. The first OnAppearingExecute then loads foreign entries as
 * locked rows, followed by the employee's own entries, or one blank entry if there are none. Every
 * edit goes through ITimeRecordingService, and the list changes only when the service reports
 * success; after each change the total and the overlap markers are recomputed. When an edit turns
 * the last row from incomplete to complete, a new blank row is appended.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using LeistungApp.Adapters;
using LeistungApp.Controllers.TimeRecording;
using LeistungApp.Extentions;
using LeistungApp.Localization;
using LeistungApp.Models;
using LeistungApp.Models.TimeRecording;
using LeistungApp.Views.RapportEdit.Pickers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using QuareVio.Lib;

namespace LeistungApp.Views.RapportEdit.TimeRecordingEditor
{
    [Preserve(AllMembers = true)]
    public class TimeRecordingEditorViewModel : ViewModelBase
    {
        /// <summary>
        /// Set after the first load so that later appearances of the page do not add the same rows
        /// again.
        /// </summary>
        private bool _initialized;
        private readonly ITimeRecordingService _timeRecordingService;

        private readonly IDeviceInfoAdapter _deviceInfoAdapter;
        public IDeviceInfoAdapter DeviceInfoAdapter => _deviceInfoAdapter;

        private readonly ISettingsAdapter _settingsAdapter;

        /// <summary>
        /// Set by Prepare, which must run before the page first appears because Init reads these
        /// fields.
        /// </summary>
        private Rapport _report;
        private RapportDetailPersonal _employee;

        /// <summary>
        /// Foreign rows come first, then own rows. Position matters: TryCompleteItemAsync checks
        /// whether a row is last, and index order decides which row receives an overlap marker.
        /// </summary>
        public ObservableCollection<TimeRecordingEditorItemViewModel> Items { get; }

        private ICommand _closeCommand;
        /// <summary>
        /// Commands are created on first access and then cached, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new Command(Close));

        private ICommand _deleteAllCommand;
        public ICommand DeleteAllCommand => _deleteAllCommand ?? (_deleteAllCommand = new Command(async () => await DeleteAllAsync()));

        private ICommand _addNewCommand;
        public ICommand AddNewCommand => _addNewCommand ?? (_addNewCommand = new Command(async () => await AddNewAsync()));

        private ICommand _deleteItemCommand;
        public ICommand DeleteItemCommand => _deleteItemCommand ?? (_deleteItemCommand = new Command<TimeRecordingEditorItemViewModel>(item => DeleteItem(item)));

        private ICommand _selectTimeFromCommand;
        public ICommand SelectTimeFromCommand => _selectTimeFromCommand ?? (_selectTimeFromCommand = new Command<TimeRecordingEditorItemViewModel>(async item => await SelectTimeFromAsync(item)));

        private ICommand _selectTimeToCommand;
        public ICommand SelectTimeToCommand => _selectTimeToCommand ?? (_selectTimeToCommand = new Command<TimeRecordingEditorItemViewModel>(async item => await SelectTimeToAsync(item)));

        private ICommand _selectWageTypeCommand;
        public ICommand SelectWageTypeCommand => _selectWageTypeCommand ?? (_selectWageTypeCommand = new Command<TimeRecordingEditorItemViewModel>(async item => await SelectWageTypeAsync(item)));

        private ICommand _showEntryErrorCommand;
        public ICommand ShowEntryErrorCommand => _showEntryErrorCommand ?? (_showEntryErrorCommand = new Command<TimeRecordingEditorItemViewModel>(ShowEntryError));

        private string _totalStr;
        public string TotalStr
        {
            get => _totalStr;
            set => SetProperty(ref _totalStr, value);
        }

        private bool _isReadOnly;
        /// <summary>
        /// Mirrors report.ABGEGEBEN after Init; every editing path checks it and returns without
        /// changes when it is true.
        /// </summary>
        public bool IsReadOnly
        {
            get => _isReadOnly;
            private set => SetProperty(ref _isReadOnly, value);
        }

        public TimeRecordingEditorViewModel(ITimeRecordingService timeRecordingService,
                                            IDeviceInfoAdapter deviceInfoAdapter,
                                            IUserDialogs userDialogs,
                                            ISettingsAdapter settingsAdapter) : base(userDialogs)
        {
            _timeRecordingService = timeRecordingService;
            _deviceInfoAdapter = deviceInfoAdapter;
            _settingsAdapter = settingsAdapter;

            Items = new ObservableCollection<TimeRecordingEditorItemViewModel>();
        }

        /// <summary>
        /// A null argument throws ArgumentNullException; report is stored before employee is
        /// checked.
        /// </summary>
        public void Prepare(Rapport report, RapportDetailPersonal employee)
        {
            _report = report ?? throw new ArgumentNullException(nameof(report));
            _employee = employee ?? throw new ArgumentNullException(nameof(employee));
        }

        protected override async void OnAppearingExecute()
        {
            // IsLoading covers the whole first load; later appearances only toggle it briefly.
            IsLoading = true;

            if (!_initialized)
            {
                await Init(_report, _employee);

                _initialized = true;
            }

            IsLoading = false;
        }

        private async Task Init(Rapport report, RapportDetailPersonal employee)
        {
            if (report == null && employee == null)
                throw new ArgumentNullException($"{nameof(report)}, {nameof(employee)}");

            IsReadOnly = report.ABGEGEBEN;

            // Foreign entries are added in service order, without sorting, and flagged so that
            // edits and deletes skip them and they never receive an overlap marker.
            foreach (var next in _timeRecordingService.GetForeignEmployeeDetails(report, employee))
            {
                Items.Add(new TimeRecordingEditorItemViewModel(next, isForeign: true));
            }

            var employeeDetails = _timeRecordingService.GetEditableEmployeeDetails(report, employee);
            if (employeeDetails != null && employeeDetails.Any())
            {
                // Completed entries sort before incomplete ones, then by From ascending. For
                // example, complete 10:00, incomplete 08:00 and complete 07:00 become 07:00,
                // 10:00, 08:00, which leaves unfinished rows at the end.
                var items = employeeDetails.Select(next => new TimeRecordingEditorItemViewModel(next, isForeign: false))
                                           .OrderByDescending(next => next.Model.IsCompleted())
                                           .ThenBy(next => next.From)
                                           .ToList();

                foreach (var next in items)
                {
                    Items.Add(next);
                }
            }
            else
            {
                // With no own entries a blank one is created; in read-only mode nothing is added.
                await AddInitialItemAsync();
            }

            // Total and overlaps are computed once for the fully loaded list, which is why
            // AddInitialItemAsync does not compute them itself.
            InvalidateTotalDuration();
            InvalidateOverlaps();
        }

        private async Task DeleteAllAsync()
        {
            if (IsReadOnly)
                return;

            // The service is called only after the user confirms.
            var confirmed = await UserDialogs.ConfirmAsync(AppResources.TimeRecordingEditorPageDialogDeleteAllMessage,
                                                           AppResources.TimeRecordingEditorPageDialogDeleteAllTitle,
                                                           AppResources.TimeRecordingEditorPageDialogDeleteAllButtonOk,
                                                           AppResources.ButtonCancel);

            if (!confirmed)
                return;

            // The rows are removed only if the service reports success, and only those it deleted:
            // the own finished entries. Foreign and unfinished rows stay.
            if (_timeRecordingService.DeleteFinishedEmployeeDetails(_report, _employee))
            {
                // ToList takes a snapshot, because removing from Items while still enumerating the
                // Where query would throw InvalidOperationException; Reverse removes rows from the
                // end first.
                foreach (var item in Items.Where(next => !next.IsForeign && next.Model.Start != null && next.Model.End != null).Reverse().ToList())
                {
                    Items.Remove(item);
                }

                InvalidateTotalDuration();
                InvalidateOverlaps();
            }
        }

        /// <summary>
        /// The service creates the model, and this method only wraps and appends it. It returns a
        /// completed Task so the async command and TryCompleteItemAsync can await it.
        /// </summary>
        private Task AddNewAsync()
        {
            if (IsReadOnly)
                return Task.CompletedTask;

            var newItem = _timeRecordingService.CreateNewEmployeeDetail(_report, _employee);
            Items.Add(new TimeRecordingEditorItemViewModel(newItem, isForeign: false));

            InvalidateTotalDuration();
            InvalidateOverlaps();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Same as AddNewAsync but without recomputing total and overlaps, since Init does that
        /// after all rows are in place.
        /// </summary>
        private Task AddInitialItemAsync()
        {
            if (IsReadOnly)
                return Task.CompletedTask;

            var newItem = _timeRecordingService.CreateNewEmployeeDetail(_report, _employee);
            Items.Add(new TimeRecordingEditorItemViewModel(newItem, isForeign: false));

            return Task.CompletedTask;
        }

        private void DeleteItem(TimeRecordingEditorItemViewModel item)
        {
            // Foreign rows cannot be deleted, and a row leaves the list only when the service
            // reports that the deletion succeeded.
            if (IsReadOnly || item.IsForeign)
                return;

            if (_timeRecordingService.DeleteEmployeeDetail(item.Model))
            {
                Items.Remove(item);

                InvalidateTotalDuration();
                InvalidateOverlaps();
            }
        }

        /// <summary>
        /// Runs an edit and appends a blank row when the edited item was last and changed from
        /// incomplete to complete. isLast and wasCompleted are read before the edit because the
        /// edit changes the item. Example: with rows A (complete) and B (only From set), setting
        /// B's To makes B complete, so a third row is added; editing A, or editing B again later,
        /// adds nothing.
        /// </summary>
        private async Task TryCompleteItemAsync(TimeRecordingEditorItemViewModel item, Func<Task<bool>> action)
        {
            var isLast = Items.IndexOf(item) == Items.Count - 1;
            var wasCompleted = item.IsCompleted;

            // The action returns false for read-only, foreign, cancelled or rejected edits, and
            // then no row is added.
            if (await action())
            {
                if (isLast && !wasCompleted && item.IsCompleted)
                {
                    await AddNewAsync();
                }
            }
        }

        private async Task SelectTimeFromAsync(TimeRecordingEditorItemViewModel item)
        {
            await TryCompleteItemAsync(item, async () =>
            {
                if (IsReadOnly || item.IsForeign)
                    return false;

                var result = await UserDialogs.TimePromptAsync(new TimePromptConfig
                {
                    OkText = AppResources.OK,
                    CancelText = AppResources.Abbrechen,
                    Title = AppResources.TimeRecordingEditorPageDialogSelectTimeTitle,
                    SelectedTime = item.From?.GetTimeWithoutSecond() ?? DateTime.Now.GetTimeOfDayWithoutSecond(),
                    iOSPickerStyle = iOSPickerStyle.Compact
                });

                if (result.Ok)
                {
                    // The service receives the whole item view model and decides whether the time
                    // is accepted; total and overlaps are refreshed only then.
                    if (_timeRecordingService.SetNewTimeFrom(item, result.Value))
                    {
                        InvalidateTotalDuration();
                        InvalidateOverlaps();

                        return true;
                    }
                }

                return false;
            });
        }

        private async Task SelectTimeToAsync(TimeRecordingEditorItemViewModel item)
        {
            // Same flow as SelectTimeFromAsync, applied to To.
            await TryCompleteItemAsync(item, async () =>
            {
                if (IsReadOnly || item.IsForeign)
                    return false;

                var result = await UserDialogs.TimePromptAsync(new TimePromptConfig
                {
                    OkText = AppResources.OK,
                    CancelText = AppResources.Abbrechen,
                    Title = AppResources.TimeRecordingEditorPageDialogSelectTimeTitle,
                    SelectedTime = item.To?.GetTimeWithoutSecond() ?? DateTime.Now.GetTimeOfDayWithoutSecond(),
                    iOSPickerStyle = iOSPickerStyle.Compact
                });

                if (result.Ok)
                {
                    if (_timeRecordingService.SetNewTimeTo(item, result.Value))
                    {
                        InvalidateTotalDuration();
                        InvalidateOverlaps();

                        return true;
                    }
                }

                return false;
            });
        }

        private async Task SelectWageTypeAsync(TimeRecordingEditorItemViewModel item)
        {
            await TryCompleteItemAsync(item, () =>
            {
                if (IsReadOnly || item.IsForeign)
                    return Task.FromResult(false);

                Lohnart lohnart = null;
                // The picker reports through a callback, so a TaskCompletionSource turns that
                // callback into the Task that TryCompleteItemAsync awaits.
                var picked = new TaskCompletionSource<bool>();
                this.PushModalPage(new WageTypePickerPage(selected =>
                {
                    // A null selection counts as a failed edit, so no row is appended.
                    if (selected == null)
                    {
                        picked.SetResult(false);
                        return;
                    }

                    lohnart = selected.Model;

                    if (lohnart != null)
                    {
                        if (_timeRecordingService.SetNewWageType(item, lohnart))
                        {
                            InvalidateTotalDuration();
                            InvalidateOverlaps();
                        }
                    }

                    // True is reported for every non-null selection, even when the service
                    // rejected the wage type, so whether a row is appended depends on
                    // item.IsCompleted alone.
                    picked.SetResult(true);
                }), UIModalPresentationStyle.FormSheet);

                // Completes once the user has picked, so the completion check sees the new wage type.
                return picked.Task;
            });
        }

        private void ShowEntryError(TimeRecordingEditorItemViewModel item)
        {
            // Nothing is shown when the item has no displayed error.
            var error = item.GetDisplayedError();
            if (string.IsNullOrEmpty(error))
                return;

            UserDialogs.Alert(error, AppResources.TimeRecordingEditorPageDialogEntryErrorTitle, AppResources.TimeRecordingEditorPageDialogEntryErrorButtonDismiss);
        }

        private void InvalidateTotalDuration()
        {
            // Sums the working durations of all rows except pauses, foreign rows included, and
            // formats the result as short text.
            TotalStr = Items.Where(next => !next.Model.IsPause()).Sum(next => next.Model.GetWorkingDuration()).ToShorterHumanizedString();
        }

        private void InvalidateOverlaps()
        {
            // reset all
            foreach (var item in Items)
            {
                // Markers are cleared first so that rows whose overlap ended through an edit or
                // delete lose their marker.
                item.OverlappingItem = null;
            }

            for (var i = 0; i < Items.Count; i++)
            {
                var item = Items[i];

                // Only rows with both From and To serve as the earlier row in a comparison.
                if (!item.From.HasValue || !item.To.HasValue)
                    continue;

                // find overlaps
                for (var j = i + 1; j < Items.Count; j++)
                {
                    var next = Items[j];

                    // Foreign rows never get a marker, though another row can be marked as
                    // overlapping them.
                    if (next.IsForeign)
                        continue;

                    if (next.Model.IsOverlapping(item.Model))
                    {
                        // Each row is compared with all earlier rows, and a later match overwrites
                        // an earlier one, so a row ends up pointing at the last preceding row it
                        // overlaps. Example: for rows 0 (08–10), 1 (09–11) and 2 (09:30–12), if
                        // IsOverlapping reports each pair, row 1 points to row 0, while row 2
                        // first points to row 0 and then to row 1.
                        next.OverlappingItem = item;
                        continue;
                    }
                }
            }
        }

        private void Close()
        {
            // Closes the editor by popping the modal page.
            this.PopModalPage();
        }
    }
}
