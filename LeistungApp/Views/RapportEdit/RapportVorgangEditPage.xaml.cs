/*
 * Shows one report process record for editing, locks its category, code and text fields once it is
 * submitted, styles the header grid, and binds the layout to that record.
 */
using LeistungApp.Behaviors;
using LeistungApp.Controllers;
using LeistungApp.Localization;
using LeistungApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LeistungApp.Views.RapportEdit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RapportVorgangEditPage : ContentPage
    {

        public RapportDetailVorgang EditVorgang { get; set; }

        public RapportVorgangEditPage(RapportDetailVorgang vorgang, bool bAbgegeben)
        {
            InitializeComponent();

            // A submitted record keeps its category, code and text read-only.
            if (bAbgegeben)
            {
                txtKATEGORIE.IsEnabled = false;
                txtRCODE.IsEnabled = false;
                txtTEXT.IsEnabled = false;
            }

            grid.HeightRequest = DeviceManager.HeaderRowHeight;
            grid.BackgroundColor = LayoutManager.LightSeldenorBlue;

            //
            // Vorgangsdaten für den BEARBEITUNGSMODUS zwischenspeichern
            //
            this.EditVorgang = vorgang;

            // The layout binds to the passed object itself, so its bindings work on the caller's
            // record.
            sl.BindingContext = EditVorgang;
        }
    }
}
