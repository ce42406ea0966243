/*
 * Routing effect that resolves to the platform effect registered as TachoGraphApp.DTCOFontEffect.
 */
using Xamarin.Forms;

namespace TachoGraphApp
{
    public class DTCOFontEffect : RoutingEffect
    {
        public DTCOFontEffect() : base("TachoGraphApp.DTCOFontEffect")
        {
        }
    }
}
