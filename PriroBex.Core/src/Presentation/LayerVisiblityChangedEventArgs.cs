/*
 * Pairs a map Layer with the visibility state it now has.
 */
using PriroBex.Core.Model;


namespace PriroBex.Core.Presentation
{
		public class LayerVisiblityChangedEventArgs
		{
			public Layer Layer { get; set; }

			public bool IsVisible { get; set; }
		}
}
