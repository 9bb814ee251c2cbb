/*
 * View model for the time recording screen: it starts, pauses and stops time records for one
 * rapport through ITimeRecordingService and shows the clock, the current period and today's worked
 * time. Initialize must be called with the rapport before the commands or the timer are used,
 * because both read _editRapport and the active record. ViewAppearing starts a loop that refreshes
 * the time fields every second, and ViewDisappearing cancels it. The wage type picker sets Lohnart
 * and also stores it on the rapport, and the next start passes that value to the service.
 */
using LeistungApp.Adapters;
using LeistungApp.Controllers;
using LeistungApp.Controllers.TimeRecording;
using LeistungApp.Extentions;
using LeistungApp.Localization;
using LeistungApp.Models;
using LeistungApp.Models.TimeRecording;
using LeistungApp.Views.RapportEdit;
using LeistungApp.Views.RapportEdit.Pickers;
using LeistungApp.Views.RapportEdit.TimeRecording;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using QuareVio.Lib;

namespace LeistungApp.Views.TimeRecording
{
	[Preserve(AllMembers = true)]
	public class TimeRecordingViewModel : ViewModelBase
	{
		private readonly ITimeRecordingService _timeRecordingService;
		private readonly ISettingsAdapter _settingsAdapter;
		private Rapport _editRapport;
		/// <summary>
		/// Owns the running timer loop. It is replaced on each appearing and cleared on
		/// disappearing.
		/// </summary>
		private CancellationTokenSource _cts;
		/// <summary>
		/// Null means no record is running. UpdateCurrentTime reads Start.Value from it, so an
		/// active record must have a start time.
		/// </summary>
		private LeistungApp.Models.TimeRecording.TimeRecordingModel _activeTimeRecord;

		private string _todayWorkedTime;
		private string _actualDayTime;
		private string _currentProcessPeriod;
		private TimeRecordingStatus _timeRecordingStatus;
		private bool _canPause;
		private Lohnart _lohnart;
		public ICommand _timeRecordingCommand;
		private ICommand _selectWageTypeCommand;

		public TimeRecordingViewModel(ITimeRecordingService timeRecordingService,
			ISettingsAdapter settingsAdapter)
		{
			_timeRecordingService = timeRecordingService;
			_settingsAdapter = settingsAdapter;
		}

		public string TodayWorkedTime
		{
			get
			{
				return _todayWorkedTime;
			}
			private set
			{
				SetProperty(ref _todayWorkedTime, value);
			}
		}

		public string ActualDayTime
		{
			get
			{
				return _actualDayTime;
			}
			private set
			{
				SetProperty(ref _actualDayTime, value);
			}
		}

		public string CurrentProcessPeriod
		{
			get
			{
				return _currentProcessPeriod;
			}
			private set
			{
				SetProperty(ref _currentProcessPeriod, value);
			}
		}

		public TimeRecordingStatus TimeRecordingStatus
		{
			get
			{
				return _timeRecordingStatus;
			}
			private set
			{
				SetProperty(ref _timeRecordingStatus, value);
			}
		}

		public bool CanPause
		{
			get
			{
				return _canPause;
			}
			private set
			{
				SetProperty(ref _canPause, value);
			}
		}

		public Lohnart Lohnart
		{
			get
			{
				return _lohnart;
			}
			private set
			{
				_lohnart = value;
				// Also raised for SelectedWageType, because that text is computed from Lohnart.
				RaisePropertiesChanged(nameof(Lohnart), nameof(SelectedWageType));
			}
		}

		public string SelectedWageType
		{
			get
			{
				// For example, LSTA "100" and LSTA_BEZ "Normal" give "100 Normal".
				return Lohnart != null
					? string.Join(" ", Lohnart.LSTA, Lohnart.LSTA_BEZ)
					: AppResources.TimeRecordingViewLabelNoWageType;
			}
		}

		/// <summary>
		/// Command parameters "start", "pause" and "stop" are handled. Any other string does
		/// nothing.
		/// </summary>
		public ICommand TimeRecordingCommand => _timeRecordingCommand
			?? (_timeRecordingCommand = new Command<string>(
				async action => await SwitchTimeRecordingStatusAsync(action)));

		public ICommand SelectWageTypeCommand => _selectWageTypeCommand
			?? (_selectWageTypeCommand = new Command(SelectWageType));

		/// <summary>
		/// The status is set before the service call, so buttons bound to it change even if the
		/// call throws. All work is synchronous, so the method returns an already completed task.
		/// </summary>
		private Task SwitchTimeRecordingStatusAsync(string action)
		{
			switch (action)
			{
				case "start":
					{
						TimeRecordingStatus = TimeRecordingStatus.Started;
						_activeTimeRecord = _timeRecordingService.StartRecording(_editRapport, Lohnart);
						break;
					}
				case "pause":
					{
						TimeRecordingStatus = TimeRecordingStatus.Paused;
						_activeTimeRecord = _timeRecordingService.PauseRecording(_editRapport);
						break;
					}
				case "stop":
					TimeRecordingStatus = TimeRecordingStatus.Stopped;
					_timeRecordingService.StopRecording(_editRapport);
					// No record is active any more, so the timer stops moving the period and worked time.
					_activeTimeRecord = null;
					// Totals are recomputed only on stop. Start and pause leave them untouched.
					UpdateTotalTime();
					break;
			}

			return Task.CompletedTask;
		}

		public void Initialize(Rapport rapport)
		{
			_ = rapport ?? throw new ArgumentNullException(nameof(rapport));

			// Every Initialize resets the wage type to the master data default, replacing any
			// earlier picker choice.
			Lohnart = AppManager.MasterDataManager.GetDefaultWageType();

			_editRapport = rapport;
			CanPause = _timeRecordingService.CanPause;

			_activeTimeRecord = _timeRecordingService.GetActiveRecording(_editRapport);

			// Um Buttons zu aktivieren/zu deaktivieren	
			if (_activeTimeRecord == null)
			{
				TimeRecordingStatus = TimeRecordingStatus.Stopped;
			}
			else
			{
				TimeRecordingStatus = _activeTimeRecord.IsPause()
						? TimeRecordingStatus.Paused
						: TimeRecordingStatus.Started;
			}

			// Fills the time fields at once instead of waiting for the first timer tick.
			UpdateCurrentTime();
		}

		public void ViewAppearing()
		{
			// Cancels any earlier loop first, so only one loop updates the fields at a time.
			_cts?.Cancel();
			_cts = new CancellationTokenSource();
			// The loop ends when the token is cancelled, either at the while check or through
			// Task.Delay throwing. The task is discarded.
			_ = HandleTimerTick(_cts.Token);
			UpdateTotalTime();
		}

		public void ViewDisappearing()
		{
			_cts?.Cancel();
			_cts = null;
		}

		private void SelectWageType()
		{
			var page = new ContinuousWageTypePickerPage(selected =>
			{
				// A null result, such as a closed picker, leaves the wage type unchanged.
				if (selected == null)
				{
					return;
				}

				Lohnart = selected.Model;

				Debug.Assert(_editRapport != null, $"{nameof(_editRapport)} != null");
				_editRapport?.SetNewPersonalWageType(Lohnart);
			});

			this.PushModalPage(page, UIModalPresentationStyle.FormSheet);
		}

		private async Task HandleTimerTick(CancellationToken ct)
		{
			while (!ct.IsCancellationRequested)
			{
				UpdateCurrentTime();
				await Task.Delay(1000, ct);
			}
		}

		private void UpdateCurrentTime()
		{
			var now = DateTime.Now;
			if (_activeTimeRecord != null)
			{
				// Start 08:00 and now 10:30 give a period of 2:30. Only a running or paused record
				// updates the period fields; after stop they keep their last values.
				var periodTs = now - _activeTimeRecord.Start.Value;
				CurrentProcessPeriod = periodTs.HumanizeHoursAndMinutes();
				TodayWorkedTime = periodTs.ToWorkedHoursAndMinutes(_activeTimeRecord.Start.Value);
			}
			// 24-hour clock, for example "14:05".
			ActualDayTime = now.ToString("HH:mm");
		}

		private void UpdateTotalTime()
		{
			_editRapport.UpdateTotalEmployeeTime(_timeRecordingService, _settingsAdapter);
		}
	}
}
