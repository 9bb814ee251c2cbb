/*
 * Turns a time value into a formatted label: the time as hours and minutes, or a placeholder text
 * in a light color when no time is given. Either is followed by a space and a small accent-colored
 * character in the font from the fontAwesome5 resource.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using LeistungApp.Localization;

namespace LeistungApp.Views.RapportEdit.TimeRecordingEditor
{
	/// <summary>
	/// Value converter for <see cref="TimeRecordingEditorItemViewModel"/>.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class TimeRecordingTimeConverter : IValueConverter
	{
		/// <summary>
		/// Convert from source to target.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var rvalue = new FormattedString();

			// A null TimeSpan? arrives as null and falls through to the placeholder; the hh format
			// shows only the hours component, so 1.02:30 gives 02:30.
			if (value is TimeSpan timespan)
			{
				rvalue.Spans.Add(new Span()
				{
					Text = timespan.ToString(@"hh\:mm"),
				});
			}
			else
			{
				rvalue.Spans.Add(new Span()
				{
					Text = AppResources.TimeRecordingEditorPagePlaceholderChooseTime,
					TextColor = (Color)Application.Current.Resources[@"ColorTextPrimaryLight"],
				});
			}

			rvalue.Spans.Add(new Span()
			{
				Text = " ",
			});

			rvalue.Spans.Add(new Span()
			{
				Text = "\uF150",
				FontSize = 10,
				FontFamily = (OnPlatform<string>)Application.Current.Resources[@"fontAwesome5"],
				TextColor = (Color)Application.Current.Resources[@"ColorAccent"],
			});

			return rvalue;
		}

		/// <summary>
		/// Convert from target to source.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The binding is one-way, so writing back always throws.
			throw new NotSupportedException();
		}
	}
}
