using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LeistungApp.Views.RapportEdit.TimeRecordingEditor
{
	/// <summary>
	/// Value converter for <see cref="TimeRecordingEditorItemViewModel"/>.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class TimeRecordingColorConverter : IMultiValueConverter
	{
		/// <summary>
		/// Default cell color.
		/// </summary>
		public Color Default { get; set; }

		/// <summary>
		/// Overlapping cell color.
		/// </summary>
		public Color Overlapping { get; set; }

		/// <summary>
		/// Foreign cell color.
		/// </summary>
		public Color Foreign { get; set; }

		/// <summary>
		/// IsPause cell color.
		/// </summary>
		public Color IsPause { get; set; }

		/// <summary>
		/// Initializing constructor.
		/// </summary>
		public TimeRecordingColorConverter()
		{
		}

		/// <summary>
		/// Convert from source to target.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Expects exactly three bindings in the order foreign flag, overlapping item, pause
			// flag; any other shape leaves the target unset.
			if (values == null || values.Length != 3 || !targetType.IsAssignableFrom(typeof(Color)))
				return BindableProperty.UnsetValue;

			// Order sets priority: a foreign entry shows the foreign colour even when it also
			// overlaps or is a break.
			if (values[0] is bool isForeign && isForeign)
				return Foreign;

			// Any non-null overlapping item counts, whatever its own state.
			if (values[1] is TimeRecordingEditorItemViewModel)
				return Overlapping;

			if (values[2] is bool isPause && isPause)
				return IsPause;

			return Default;
		}

		/// <summary>
		/// Convert from target to source.
		/// </summary>
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
