using System.Windows.Input;

using Acr.UserDialogs;

using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace QuareVio.Lib
{
    /// <summary>
    /// Preserve stops the linker stripping members used only by bindings.
    /// </summary>
    [Preserve(AllMembers = true)]
	public class ViewModelBase<TParameter> : ViewModelBase
	{
		public ViewModelBase(IUserDialogs userDialogs)
			: base(userDialogs)
		{ }

		public ViewModelBase()
		{ }

		/// <summary>
		/// Cached so every binding read returns the same command instance.
		/// </summary>
		private ICommand _prepareCommand = null;

		[JsonIgnore]
		public ICommand PrepareCommand =>
			this._prepareCommand = this._prepareCommand ?? new Command<TParameter>(this.PrepareExecute);

		// View lifecycle

		protected virtual void PrepareExecute(TParameter parameter)
		{
			// no base call required, we don't want to bubble this up
		}
	}
}
