/*
 * Builds a tabbed page with a localized title and four child pages, passing the new-record flag
 * only to the first.
 */
using LeistungApp.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LeistungApp.Views.RapportEdit
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RapportPage: TabbedPage
	{
		public RapportPage(bool bNewRapport)
		{
            InitializeComponent();
            Title = AppResources.Erfassung;
            // Tabs appear in the order they are added, so this page opens first.
            this.Children.Add(new RapportProjektPage(bNewRapport));
            this.Children.Add(new RapportPersonalPage());
            this.Children.Add(new RapportSpesenAbsenzenPage());
            this.Children.Add(new RapportMaterialPage());
        }
	}
}
