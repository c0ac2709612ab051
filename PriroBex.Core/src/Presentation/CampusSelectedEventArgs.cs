/*
 * Event data carrying the GeoCampus chosen when a campus is selected.
 */
using System;


using PriroBex.Core.Model;



namespace PriroBex.Core.Presentation
{
		public class CampusSelectedEventArgs : EventArgs
		{
			public GeoCampus SelectedCampus { get; set; }
		}
}
