/*
 * Extends the MAUI map so that each pin can carry a name, a URL and an icon string alongside the
 * standard pin data.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls.Maps;
namespace CustomRenderer
{
    public class CustomMap : Map
    {
        public List<CustomPin> CustomPins { set; get; }
    }

    public class CustomPin : Pin
    {
        public string Name { set; get; }
        public string Url { set; get; }
        public string Icon { set; get; }
    }
}
