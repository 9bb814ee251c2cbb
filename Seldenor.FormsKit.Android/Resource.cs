#pragma warning disable 1591
// Ids of Resources/drawable, as Xamarin's resource generator writes them into Resource.Designer.cs (no aapt here).

namespace Seldenor.FormsKit.Android {

	public partial class Resource {

		public partial class Drawable {

			public static int ic_edittext_clear = 2131165184;

			private Drawable() {}
		}
	}
}
#pragma warning restore 1591
