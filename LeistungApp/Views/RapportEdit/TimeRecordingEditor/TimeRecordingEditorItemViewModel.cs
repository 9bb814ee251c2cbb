/*
 * Wraps one TimeRecordingEmployeeDetailModel and turns it into bindable display values: start and
 * end times, a duration string, a wage type string, and flags for completion, error, pause and
 * foreign entries. Initialize stores the model and recomputes every derived value, and
 * NotifyModelChanged reruns it with the same model and foreign flag after the model has been
 * edited. OverlappingItem is assigned from outside and refreshes the error flags when it changes.
 * GetDisplayedError turns the current state into newline-separated messages for the user.
 */
using System;
using System.Text;
using Xamarin.Forms.Internals;
using LeistungApp.Extentions;
using LeistungApp.Localization;
using LeistungApp.Models.TimeRecording;
using QuareVio.Lib;

namespace LeistungApp.Views.RapportEdit.TimeRecordingEditor
{
	[Preserve(AllMembers = true)]
	public class TimeRecordingEditorItemViewModel : ViewModelBase
	{
		#region FIELDS

		TimeSpan? _from;
		TimeSpan? _to;
		string _wageTypeStr;
		string _durationStr;
		bool _hasError;
		bool _isCompleted;
		bool _isPause;
		bool _isForeign;
		TimeRecordingEditorItemViewModel _overlappingItem;

		#endregion



		#region PROBERTIES

		public TimeRecordingEmployeeDetailModel Model { get; private set; }

		public TimeSpan? From
		{
			get => _from;
			private set => SetProperty(ref _from, value);
		}

		public TimeSpan? To
		{
			get => _to;
			private set => SetProperty(ref _to, value);
		}

		public string WageTypeStr
		{
			get => _wageTypeStr;
			private set => SetProperty(ref _wageTypeStr, value);
		}

		public string DurationStr
		{
			get => _durationStr;
			private set => SetProperty(ref _durationStr, value);
		}

		public bool HasError
		{
			get => _hasError;
			private set => SetProperty(ref _hasError, value);
		}

		public bool IsCompleted
		{
			get => _isCompleted;
			private set => SetProperty(ref _isCompleted, value);
		}

		public bool IsPause
		{
			get => _isPause;
			private set => SetProperty(ref _isPause, value);
		}

		public bool IsForeign
		{
			get => _isForeign;
			private set => SetProperty(ref _isForeign, value);
		}

		public TimeRecordingEditorItemViewModel OverlappingItem
		{
			get => _overlappingItem;
			set
			{
				// InvalidateError runs only when SetProperty returns true, so HasError tracks
				// whether an overlapping item is currently set.
				if (SetProperty(ref _overlappingItem, value))
				{
					InvalidateError();
				}
			}
		}
		#endregion



		#region CONSTRUCTORS

		public TimeRecordingEditorItemViewModel(TimeRecordingEmployeeDetailModel model, bool isForeign = false)
		{
			Initialize(model, isForeign);
		}

		/// <exception cref="ArgumentNullException"></exception>
		public void Initialize(TimeRecordingEmployeeDetailModel model, bool isForeign)
		{
			if (model == null)
				throw new ArgumentNullException(nameof(model));

			Model = model;
			IsForeign = isForeign;

			// A null Start or End leaves From or To null, which the later steps and
			// GetDisplayedError treat as not set.
			From = model.Start?.GetTimeOfDayWithoutSecond();
			To = model.End?.GetTimeOfDayWithoutSecond();
			// Duration is computed only after From and To are assigned, because it compares them.
			InvalidateDuration();
			InvalidateWageTypeStr();
			InvalidateError();
			InvalidateIsPause();
		}

		public void NotifyModelChanged()
		{
			Initialize(Model, IsForeign);
		}

		/// <summary>
		/// Returns an empty string when HasError is false; otherwise one line per failed check, in
		/// the order below, joined by the local helper without a leading separator.
		/// </summary>
		public string GetDisplayedError()
		{
			if (!HasError)
				return string.Empty;

			var rvalue = new StringBuilder();

			void _AddToRvalue(string str)
			{
				if (rvalue.Length > 0)
					rvalue.Append(Environment.NewLine);
				rvalue.Append(str);
			}

			if (!From.HasValue)
			{
				_AddToRvalue(
					AppResources.TimeRecordingEditorPageDialogEntryErrorFromNotSet
				);
			}

			if (!To.HasValue)
			{
				_AddToRvalue(
					AppResources.TimeRecordingEditorPageDialogEntryErrorToNotSet
				);
			}

			if (string.IsNullOrEmpty(WageTypeStr))
			{
				_AddToRvalue(
					AppResources.TimeRecordingEditorPageDialogEntryErrorWageTypeNotSet
				);
			}

			// Checked only when both times exist; equal times also count as invalid, e.g. 08:00 to
			// 08:00.
			if (To.HasValue && From.HasValue && To.Value <= From.Value)
			{
				_AddToRvalue(
					AppResources.TimeRecordingEditorPageDialogEntryErrorToFromInvalid
				);
			}

			if (OverlappingItem != null)
			{
				// The message depends on whether the overlapping entry is itself a foreign one.
				_AddToRvalue(
					OverlappingItem.IsForeign
					? AppResources.TimeRecordingEditorPageDialogEntryErrorOverlappingOther
					: AppResources.TimeRecordingEditorPageDialogEntryErrorOverlapping
				);
			}

			return rvalue.ToString();
		}

		void InvalidateDuration()
		{
			// The lifted nullable comparison is false if either time is null, so DurationStr is
			// empty then, and also when To lies before From, e.g. 08:00 to 07:30.
			DurationStr = (To >= From) ? Model.GetDisplayedDuration().ToShorterHumanizedString() : string.Empty;
		}

		void InvalidateWageTypeStr()
		{
			// Undefined maps to an empty string, which GetDisplayedError reports as wage type not
			// set and the wage type converter shows as a placeholder.
			WageTypeStr = (Model.WageType != WageType.Undefined) ? Model.WageType.ToString() : string.Empty;
		}

		void InvalidateError()
		{
			IsCompleted = Model.IsCompleted();
			HasError = OverlappingItem != null || !IsCompleted;
		}

		void InvalidateIsPause()
		{
			IsPause = Model.IsPause();
		}
		#endregion
	}
}
