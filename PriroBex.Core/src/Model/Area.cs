using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;

namespace PriroBex.Core.Model
{
    public class Area : Location
    {
        public static Area Norrkoping = new Area(58.585252, 16.189921, 6000, 1000);

        public static Area NorrkopingEvdeVan = new Area(58.589224, 16.179275, 450, 200);
        public static Area NorrkopingVasterTull = new Area(58.586371, 16.176474, 800, 200);
        public static Location NorrkopingSoderTull = new Location(58.585252, 16.189921);
        public static Area NorrkopingHultet = new Area(58.584161, 16.15531, 800, 200);
        public static Area NorrkopingSkalvsGard = new Area(58.580406, 16.126749, 1000, 200);

        public static Area Linkoping = new Area(58.40273, 15.60577, 8000, 1500);

        public static Area Valla = new Area(58.397965, 15.571662, 1200, 500);

        public static Area US = new Area(58.401722, 15.624427, 600, 300);

        public static Area Universitet = new Area(58.400525, 15.572960, 500, 200);
        public static Area Vallfarten = new Area(58.397449, 15.573219, 500, 100);
        public static Area VTI = new Area(58.394711, 15.573316, 300, 100);

        public static Area Mjardevi = new Area(58.395029, 15.559448, 500, 100);

		/// <Summary>
		/// Given the current coordinates and GPS accuracy (in meters), decide which area of campus
		/// the user is currently inside. (aka. Area.Contains())
		/// </Summary>
		public static CampusbussAreas AreaFromCoordinates(double lat, double lon, double accuracy)
        {
            // Since both Valla and Linköping are big and multiple campuses are in Valla,
            // we must have two separate lists for when lat is between 58.4 and 58.5
            // like now, or always start with the smallest area first.

            var inside_norrkoping = Norrkoping.Contains(lat, lon, accuracy);
            var inside_linkoping = Linkoping.Contains(lat, lon, accuracy);
            var inside_valla = Valla.Contains(lat, lon, accuracy);
            var inside_us = US.Contains(lat, lon, accuracy);
            var inside_mjardevi = Mjardevi.Contains(lat, lon, accuracy);

            if (inside_norrkoping)
            {
                var inside_evdevan = NorrkopingEvdeVan.Contains(lat, lon, accuracy);
                var inside_vasttull = NorrkopingVasterTull.Contains(lat, lon, accuracy);
                var inside_hultet = NorrkopingHultet.Contains(lat, lon, accuracy);
                var inside_skalvsgard = NorrkopingSkalvsGard.Contains(lat, lon, accuracy);

                if (inside_evdevan)
                {
                    return CampusbussAreas.NorrkopingVasterTull;
                }
                else if (inside_vasttull)
                {
                    // Check if Hultet ALSO contains us with closer center point.
                    if (inside_hultet && (NorrkopingHultet.DistanceFrom(lat, lon) <
                            NorrkopingVasterTull.DistanceFrom(lat, lon)))
                    {
                        return CampusbussAreas.NorrkopingHultet;
                    }
                    else
                    {
                        return CampusbussAreas.NorrkopingVasterTull;
                    }
                }
                else if (inside_hultet)
                {
                    // Check if Skalvsgård ALSO contains us with closer center point.
                    if (inside_skalvsgard && (NorrkopingSkalvsGard.DistanceFrom(lat, lon) <
                        NorrkopingHultet.DistanceFrom(lat, lon)))
                    {
                        return CampusbussAreas.NorrkopingSkalvsGard;
                    }
                    else
                    {
                        return CampusbussAreas.NorrkopingHultet;
                    }
                }
                else if (inside_skalvsgard)
                {
                    return CampusbussAreas.NorrkopingSkalvsGard;
                }
                else // not inside any Norrköping area
                {
                    return CampusbussAreas.NorrkopingSoderTull;
                }
            }
            else if (inside_us)
            {
                return CampusbussAreas.US;
            }
            else if (inside_valla)
            {
                var inside_universitet = Universitet.Contains(lat, lon, accuracy);
                var inside_vallfarten = Vallfarten.Contains(lat, lon, accuracy);
                var inside_vti = VTI.Contains(lat, lon, accuracy);

                // both VTI and Vallfarten can contain us, check which one is closer
                if (inside_vti)
                {
                    if (inside_vallfarten && (Vallfarten.DistanceFrom(lat, lon) < 
                        VTI.DistanceFrom(lat, lon)))
                    {
                        return CampusbussAreas.Vallfarten;
                    }
                    else
                    {
                        return CampusbussAreas.VTI;
                    }
                }
                else if (inside_vallfarten)
                {
                    // both Universitet and Vallfarten can contain us, check which one is closer
                    if (inside_universitet && (Universitet.DistanceFrom(lat, lon) < 
                        Vallfarten.DistanceFrom(lat, lon)))
                    {
                        return CampusbussAreas.Universitet;
                    }
                    else
                    {
                        return CampusbussAreas.Vallfarten;
                    }
                }
                else if (inside_universitet)
                {
                    return CampusbussAreas.Universitet;
                }
                else if (inside_mjardevi)
                {
                    return CampusbussAreas.Mjardevi;
                }
                else
                {
                    return CampusbussAreas.Valla;
                }
            }
            else if (inside_linkoping)
            {
                if (inside_mjardevi)
                {
                    return CampusbussAreas.Mjardevi;
                }
                else
                {
                    return CampusbussAreas.Linkoping;
                }
            }
            else
            {
                return CampusbussAreas.Unknown;
            }
        }

        public double Radius { get; set; }

        public double MinAccuracy { get; set; }

        public Area(double latitude, double longitude,
                    double radius, double minAccuracy) : base(latitude, longitude)
        {
            Radius = radius;
            MinAccuracy = minAccuracy;
        }

		/// <Summary>
		/// Return true if GPS accuracy is better than minimum required, and
		/// the coordinates lat and lon is within radius distance from Area's
		/// center, else return false.
		/// </Summary>
		public bool Contains(double lat, double lon, double accuracy)
		{
			if (accuracy > MinAccuracy)
			{
				return false;
			}

			return DistanceFrom(lat, lon) < Radius;
		}
	}

    public class Location
	{
        private const double EquatorialEarthRadius = 6378137.0;
        private const double PolarEarthRadius = 6356752.3;

		public double Latitude { get; set; }

		public double Longitude { get; set; }

		public Location(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		/// <Summary>
		/// The distance in meters from this Coordinates object to another set of
		/// coordinates.
		/// </Summary>
		public double DistanceFrom(double lat, double lon)
		{
			// see Radius_of_curvature.pdf for equation to calculate radius of earth at vario latitudes
			double dist_lat = Math.Abs(Latitude - lat);
			double dist_lon = Math.Abs(Longitude - lon);

			double r_lat = EarthRadiusForLat(lat) * Math.Sin((dist_lat * Math.PI) / 180);
			double r_lon = EarthRadiusForLat(lat) * Math.Cos((lat * Math.PI) / 180) * Math.Sin((dist_lon * Math.PI) / 180);

			double dist_corrected = Math.Sqrt(Math.Pow(r_lat, 2) + Math.Pow(r_lon, 2));

			return dist_corrected;
		}

		private double EarthRadiusForLat(double lat)
		{
            double ERE = EquatorialEarthRadius;
            double ERP = PolarEarthRadius;
			return Math.Sqrt((Math.Pow(((ERE * ERE) * Math.Cos(((lat * Math.PI) / 180))), 2) +
				Math.Pow(((ERP * ERP) * Math.Sin(((lat * Math.PI) / 180))), 2)) / (Math.Pow((ERE * Math.Cos((lat * Math.PI) / 180)), 2) + Math.Pow((ERP * Math.Sin((lat * Math.PI) / 180)), 2)));
		}
	}
}
