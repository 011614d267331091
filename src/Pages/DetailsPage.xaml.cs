using Microsoft.Maui.Controls.Compatibility;
using PublicHousingApp.PageModels;
using PublicHousingApp.RestModel;
using PublicHousingApp.Shared;
using PublicHousingApp.Services;
using System.Threading.Tasks;

namespace PublicHousingApp.Pages
{
    public partial class DetailsPage : ContentPage
    {

        public async Task Handle_HasPqChanged(bool hasPQ)
        {

            if (hasPQ)
            {
                HasPQ = hasPQ;

            }
            else
            {
                // Clearing the rows and collapsing the total row hides any previous quote's lines
                // when the current one has none.
                HasPQ = false;
                GridPQLignes.Children.Clear();
                RowTotal.Height = 0;

            }




        }




        bool _hasPQ = false;
        private bool HasPQ 
        { 
            get => _hasPQ; 
            set
            {
                if (value != _hasPQ)
                {
                    _hasPQ = value;
                }
            
            }
        }


        int? _lastIdCompteurCSVinserted = null;

        Command? _exitCommand;
        /// <summary>
        /// Created on first use and reused after that.
        /// </summary>
        public Command ExitCommand => _exitCommand ?? (_exitCommand = new Command(Close));
    }
}
