/*
 * Derives from the carousel view, adding no members or behaviour.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace PublicHousingApp.Controls.Controls
{
    public class CarouselViewControl2 : CarouselView
    {
        public CarouselViewControl2()
        {
        }
    }
}
