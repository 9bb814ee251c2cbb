/*
 * Code-behind for a XAML-compiled resource dictionary that also imports Seldenor.Fonts; its
 * constructor loads the dictionary's entries by calling InitializeComponent.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;
using Seldenor.Fonts;
namespace LeistungApp.Resources {
	[Xamarin.Forms.Internals.PreserveAttribute(AllMembers=true)]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Fonts : ResourceDictionary {
		
		public Fonts() {
			this.InitializeComponent();
		}
	}
}
