/*
 * Code-behind for a XAML resource dictionary compiled ahead of time; the constructor fills it
 * through InitializeComponent, otherwise it stays empty.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
namespace LeistungApp.Resources {
	[Xamarin.Forms.Internals.PreserveAttribute(AllMembers=true)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Colors : ResourceDictionary {
		
		public Colors() {
			this.InitializeComponent();
		}
	}
}
