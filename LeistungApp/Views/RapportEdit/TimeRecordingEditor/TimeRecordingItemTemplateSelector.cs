/*
 * Chooses the list row template: Foreign for items whose IsForeign is set, Default for all others.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LeistungApp.Views.RapportEdit.TimeRecordingEditor
{
    [Preserve(AllMembers = true)]
    public class TimeRecordingItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Foreign { get; set; }

        public DataTemplate Default { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Any other item type, including null, throws NotSupportedException.
            if (!(item is TimeRecordingEditorItemViewModel viewModel))
                throw new NotSupportedException($"Type {item?.GetType()} is not supported");

            return viewModel.IsForeign
                ? Foreign
                : Default;
        }
    }
}
