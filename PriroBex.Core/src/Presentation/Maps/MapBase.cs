/*
 * Map base class that turns calls from outside into events: map ready, dispose, point info taps,
 * visible region changes, user location updates and redraw requests. It also recenters the map
 * once on the user. Setting IsShowingUser to true, either directly or through ToggleMyLocation,
 * raises PropertyChanged. HandlePropertyChanged then sets a flag, and the next
 * OnUserLocationChanged moves to that position and clears the flag.
 */
using Xamarin.Forms.Maps;
using Microsoft.AppCenter.Analytics;
using System;
using PriroBex.Core.Util;
using Evdevan.Maps.Model.Geom;
using PriroBex.Maps.ViewModel;
using PriroBex.Core.Service;
using PriroBex.Core.Dependencies;

namespace PriroBex.Core.Presentation.Maps
{
    public abstract class MapBase<PVM> : Map where PVM:LMPoint
    {
 
        /// <summary>
        /// Set when IsShowingUser turns true and cleared after the one move in
        /// OnUserLocationChanged.
        /// </summary>
        bool _ShouldMoveToLocationOnNextLocationUpdate;

        public event EventHandler RedrawRequested;
        public event EventHandler MapReady;
        public event EventHandler MapDispose;
        public event EventHandler<EventData<PVM>> PointInfoButtonTapped;
        public event EventHandler<VisibleRegionChangedEventArgs> VisibleRegionChanged;
        public event EventHandler<UserLocationChangedEventArgs> UserLocationChanged;

        public MapBase (MapSpan region) : base(region)
        {
            PropertyChanged += HandlePropertyChanged;
        }
        public MapBase():base(){
            PropertyChanged += HandlePropertyChanged;
        }

        /// <summary>
        /// Subscribed in both constructors. Turning IsShowingUser off does not clear the flag.
        /// </summary>
        void HandlePropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs eventArgs) {
            if ("IsShowingUser".Equals(eventArgs.PropertyName) && IsShowingUser) {
                _ShouldMoveToLocationOnNextLocationUpdate = true;  // Move to user location once the
                                                                   // app has first user location.
            }
        }

        /// <summary>
        /// When location is off, this asks the permission service and sets IsShowingUser to the
        /// answer before calling completion with it. When location is on, it turns it off and
        /// reports false, so the argument always tells whether location is now shown. A synchronous
        /// failure in the permission check is reported as a warning and gives false.
        /// </summary>
        public void ToggleMyLocation (Action<bool> completion) {
            if(!IsShowingUser){
                try {
                    ServiceFactory.Instance.PermissionService.CheckLocationPermission(CheckLocationMessages.Default, success => {
                        IsShowingUser = success;
                        completion (success);
                    });
                } catch (Exception e) {
                        ReportUtil.Report(e, Severity.Warning, location: "ToggleMyLocation");
                    completion (false);
                }
            }else{
                IsShowingUser = false;
                completion (false);
            }
        }

        /// <summary>
        /// Each On method raises its event only if a handler is attached and otherwise does
        /// nothing.
        /// </summary>
        public void OnMapReady() {
            if(MapReady!=null){
                MapReady(this, EventArgs.Empty);
            }
        }
        public void OnMapDispose() {
            if(MapDispose!=null){
                MapDispose(this, EventArgs.Empty);
            }
        }

        public void OnPointInfoButtonTapped (PVM pointViewModel) {
            if (PointInfoButtonTapped != null) {
                PointInfoButtonTapped (this, new EventData<PVM> (pointViewModel));
            }
        }

        /// <summary>
        /// Virtual, so a subclass can override how region changes are raised.
        /// </summary>
        public virtual void OnVisibleRegionChanged (double latitude, double longitude, double zoomLevel) {
            if (VisibleRegionChanged != null) {
                VisibleRegionChanged (this, new VisibleRegionChangedEventArgs(latitude,longitude,zoomLevel));
            }
        }

        public void OnUserLocationChanged (double latitude, double longitude) {
            if (UserLocationChanged != null) {
                UserLocationChanged (this, new UserLocationChangedEventArgs(latitude,longitude));
            }

            // Move to user location upon first location update if IsShowingUser was true prior to the
            // app receiving the first position.
            if (_ShouldMoveToLocationOnNextLocationUpdate && VisibleRegion != null) {
                // Keeps the current span in degrees, so only the center changes: a 0.05 by 0.1
                // span stays 0.05 by 0.1 around the new position.
                var positionMapSpan = new MapSpan (
                                          new Position (latitude, longitude),
                                          VisibleRegion.LatitudeDegrees,
                                          VisibleRegion.LongitudeDegrees
                                      );
                MoveToRegion (positionMapSpan);
                _ShouldMoveToLocationOnNextLocationUpdate = false;
            }
        }

        /// <summary>
        /// Only raises RedrawRequested; redrawing is left to the handlers.
        /// </summary>
        public void Redraw () {
            if (RedrawRequested != null) {
                RedrawRequested (this, EventArgs.Empty);
            }
        }

    }
}
