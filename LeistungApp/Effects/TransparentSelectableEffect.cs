/*
 * Routing effect that Xamarin resolves by this group-qualified name to a registered platform
 * effect; Color and IsBorderless are plain settings that effect can read.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LeistungApp.Effects
{
    [Preserve(AllMembers = true)]
    public class TransparentSelectableEffect : RoutingEffect
    {
        public Color Color { get; set; }
        public Boolean IsBorderless { get; set; }

        public TransparentSelectableEffect() : base("LeistungApp.TransparentSelectableEffect") { }
    }
}
