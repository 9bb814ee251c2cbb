/*
 * Turns a wage type string into a formatted label: the string itself, or a placeholder text in a
 * light color when it is null or empty. Either is followed by a space and a small accent-colored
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
	public class TimeRecordingWageTypeConverter : IValueConverter
	{
		/// <summary>
		/// Convert from source to target.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var rvalue = new FormattedString();

			// An empty WageTypeStr, as set for an undefined wage type, shows the placeholder just
			// as null or a non-string value does.
			if (value is string str && !string.IsNullOrEmpty(str))
			{
				rvalue.Spans.Add(new Span()
				{
					Text = str,
				});
			}
			else
			{
				rvalue.Spans.Add(new Span()
				{
					Text = AppResources.TimeRecordingEditorPagePlaceholderChooseWageType,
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
