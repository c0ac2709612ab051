/*
 * Extends the forms map with events that tell outside code when the map is ready or disposed, when
 * a point info button is tapped, when the visible region changes and when the user's location
 * changes; each event is raised only through its matching public On method. Turning on the user
 * location goes through the permission service, and the property change that follows sets a
 * one-time flag. The next location update then recenters the map on the user and clears the flag.
 * Both constructors create the main layer, which holds the point and polygon view models to show.
 */
using System;
using Xamarin.Forms.Maps;
using System.Collections.Generic;
using PriroBex.Maps.ViewModel;
using Xamarin.Forms;
using Plugin.Geolocator;
using PriroBex.Core.Util;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Service;

namespace PriroBex.Core.Presentation.Maps
{
	public class CustomMap : Map
	{
		public event EventHandler RedrawRequested;

		// Event is fired when map is ready to use
		public event EventHandler MapReady;

		public event EventHandler MapDispose;


		// Event is fired when pointmap info button (blue button, right cornerRadius) is tapped
		public event EventHandler<EventData<LMPointViewModel>> PointInfoButtonTapped;

		public event EventHandler<VisibleRegionChangedEventArgs> VisibleRegionChanged;

		public event EventHandler<UserLocationChangedEventArgs> UserLocationChanged;


		public CustomMap (MapSpan region) : base(region)
		{
			// Both constructors build the same main layer and subscribe to property changes, so
			// the location flag works with either.
			this.MainLayer = new CustomMapLayer (MainLayerId, MainLayerName);
			this.PropertyChanged += HandlePropertyChanged;
		}

		public CustomMap () : base ()
		{
			this.MainLayer = new CustomMapLayer (MainLayerId, MainLayerName);
			this.PropertyChanged += HandlePropertyChanged;
		}


		// http://stackoverflow.com/questions/5333442/passing-a-reference-to-c-sharp-method
		public void ToggleMyLocation(Action<bool> completion)
		{
			// When location display is off, it turns on only if the permission check succeeds, and
			// completion gets that result; when it is already on, it is turned off and completion
			// gets false, so completion receives the new showing state.
			if (!IsShowingUser)
			{                
				try
				{
					ServiceFactory.Instance.PermissionService.CheckLocationPermission(CheckLocationMessages.Default, (success) =>
						{
							IsShowingUser = success;
							completion(success);
						});
				}
				catch (Exception exc)
				{
					// A failure while starting the check is reported as a warning and treated as
					// denied, leaving IsShowingUser false.
					ReportUtil.Report(exc, Severity.Warning);    
					completion(false);
				}
			}
			else
			{
				IsShowingUser = false;
				completion(false);
			}
		}

		/// <summary>
		/// Event is fired when map is ready to use
		/// Ready == context has all required arguments and dependencies to function properly 
		/// </summary>
		public void OnMapReady()
		{
			if (this.MapReady != null)
			{
				// Notify LMPage 
				this.MapReady(this, EventArgs.Empty);
			}
		}

		public void OnMapDispose()
		{
			if (this.MapDispose != null)
			{
				// Notify LMPage 
				this.MapDispose(this, EventArgs.Empty);
			}

		}

		public void OnPointInfoButtonTapped (LMPointViewModel pointViewModel)
		{
			if (PointInfoButtonTapped != null)
				PointInfoButtonTapped (this, new EventData<LMPointViewModel>(pointViewModel));
		}

		public virtual void OnVisibleRegionChanged(double latitude, double longitude, double zoomLevel)
		{
			if (VisibleRegionChanged != null)
				VisibleRegionChanged(this, new VisibleRegionChangedEventArgs(latitude, longitude, zoomLevel));
		}

		public void OnUserLocationChanged(double latitude, double longitude)
		{
			if (UserLocationChanged != null)
				UserLocationChanged(this, new UserLocationChangedEventArgs(latitude, longitude));

			// Recenters once per turn-on and keeps the current span in degrees, so the zoom stays
			// the same. Example: a visible span of 0.02 by 0.03 degrees and a fix at 59.3, 18.0
			// give a 0.02 by 0.03 region centered on that fix. With no visible region yet, the
			// flag stays set and a later update does the move.
			if (_ShouldMoveToLocationOnNextLocationUpdate && VisibleRegion != null)
			{
				var region = new MapSpan(new Position(latitude, longitude), VisibleRegion.LatitudeDegrees, VisibleRegion.LongitudeDegrees);
				MoveToRegion(region);

				_ShouldMoveToLocationOnNextLocationUpdate = false;
			}
		}

		public void Redraw()
		{
			if (RedrawRequested != null)
				RedrawRequested (this, EventArgs.Empty);
		}

		/// <summary>
		/// Set by HandlePropertyChanged when showing the user turns on, and cleared by
		/// OnUserLocationChanged after the first move.
		/// </summary>
		private bool _ShouldMoveToLocationOnNextLocationUpdate = false;

		private void HandlePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs eventArgs)
		{
			// Only a change to true sets the flag; turning location off does not clear it.
			if ("IsShowingUser".Equals(eventArgs.PropertyName))
			{
				// User tapped my location button 
				if (IsShowingUser)
				{
					_ShouldMoveToLocationOnNextLocationUpdate = true;
				}
			}
		}

		public CustomMapLayer MainLayer { get; set; }

		public const string MainLayerId = "MainLayerId";

		public const string MainLayerName = "MainLayer";

	}

	public class CustomMapLayer
	{
		public CustomMapLayer (string id, string name)
		{
			this.Id = id;
			this.Name = name;
			// Points and Polygons start empty; PointsVisibilityConfiguration has no initial value
			// and stays null until assigned.
			Points = new List<LMPointViewModel> ();
			Polygons = new List<LMPolygonViewModel> ();

		}

		public readonly string Name;

		public readonly string Id;

		public List <LMPointViewModel> Points { get; set; }

		public List <LMPolygonViewModel> Polygons { get; set; }

		/// <summary>
		/// List of Point properties which are shown in Maps
		/// </summary>
		/// <value>The points visibility configuration.</value>
		public List<string> PointsVisibilityConfiguration { get; set; }



	}


}
