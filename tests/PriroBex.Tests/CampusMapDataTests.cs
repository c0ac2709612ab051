/*
 * Checks the campus map data: the points built into the app in Swedish and English, the conversion
 * of a GeoJSON collection into point view models, and how the layer menu of the POI map changes
 * the map's visible point layers. The point readers run on the UI thread under a chosen culture,
 * through PointsIn.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evdevan.Maps.Model.GeoJSON;
using Newtonsoft.Json;
using PriroBex.Core.Presentation;
using PriroBex.Core.Presentation.Maps;
using PriroBex.Core.Service;
using PriroBex.Maps.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace PriroBex.Tests
{
    public class CampusMapDataTests
    {
        /// <summary>
        /// Runs read on the UI thread with the app's culture set to the given language, then puts
        /// back the culture that was current before, so later tests see it unchanged.
        /// </summary>
        static List<LMPointViewModel> PointsIn(string language, System.Func<List<LMPointViewModel>> read)
        {
            return AppRun.OnUi(() =>
            {
                var before = ServiceFactory.Instance.LocalizationService.GetCurrentCultureInfo();
                ServiceFactory.Instance.SettingsService.SetCurrentCultureInfo(new CultureInfo(language));
                // The finally restores the culture even if read throws.
                try { return read(); }
                finally { ServiceFactory.Instance.SettingsService.SetCurrentCultureInfo(before); }
            });
        }

        [Theory]
        [InlineData("sv", "Biblioteket", "Studentservice", "Kaféet", "Hållplats", "300 studieplatser", "2 lunchrum, 6 mikrovågsugnar")]
        [InlineData("en", "The library", "Student services", "The café", "Bus stop", "300 study seats", "2 lunchrooms, 6 microwaves")]
        public void TheEmbeddedCampusPointsCarryTheirLayerPositionIconTitleAndFacilities(string language, string library, string desk, string cafe, string bus, string seats, string kitchen)
        {
            var points = PointsIn(language, () => ServiceFactory.Instance.SimpleMapService.GetPointsAsync().Result);

            // Points keep the embedded order: library, service desk, café, bus stop.
            Assert.Equal(new[] { "lib", "desk", "cafe", "bus" }, points.Select(p => p.Id));
            Assert.Equal(new[] { library, desk, cafe, bus }, points.Select(p => p.Title));
            Assert.Equal(new[] { "Studies", "Administrative", "FoodAndEntertainment", "Other" }, points.Select(p => p.Layers.Single()));
            Assert.Equal(new[] { LMPointIcon.Library, LMPointIcon.Info, LMPointIcon.Coffee, LMPointIcon.Bus }, points.Select(p => p.Icon));
            // Points with no facilities have an empty subtitle, not null.
            Assert.Equal(new[] { seats, "", kitchen, "" }, points.Select(p => p.Subtitle));
            // Doubles are compared exactly, so the coordinates must come through without rounding.
            Assert.Equal(58.3980, points[0].Latitude);
            Assert.Equal(15.5762, points[0].Longitude);
            Assert.Equal(58.3969, points[3].Latitude);
            Assert.Equal(15.5801, points[3].Longitude);
        }

        [Fact]
        public void APointKeepsAllItsLayersAndCountsOnlyPositiveNumbersOfFacilities()
        {
            // GeoJSON writes coordinates as [longitude, latitude], so the first point lies at
            // latitude 58.5903, longitude 16.1759.
            var collection = JsonConvert.DeserializeObject<GeoJFeatureCollection>(@"{ ""type"": ""FeatureCollection"", ""features"": [
              { ""type"": ""Feature"", ""geometry"": { ""type"": ""Point"", ""coordinates"": [16.1759, 58.5903] },
                ""properties"": { ""ID"": ""k"", ""NameSV"": ""Kåren"", ""NameEN"": ""Union"", ""Layers"": [ ""Studies"", ""FoodAndEntertainment"" ],
                                  ""NumberOfStudySeats"": ""40"", ""NumberOfKitchens"": ""0"", ""NumberOfMicrowaveOvens"": ""3"" } },
              { ""type"": ""Feature"", ""geometry"": { ""type"": ""Point"", ""coordinates"": [16.18, 58.59] },
                ""properties"": { ""ID"": ""n"", ""NumberOfStudySeats"": ""many"", ""NumberOfKitchens"": ""-2"" } } ] }");

            var points = PointsIn("en", () => new LMViewModelConverter().ConvertObject(collection).Cast<LMPointViewModel>().ToList());

            Assert.Equal(new[] { "Studies", "FoodAndEntertainment" }, points[0].Layers);
            // 40 seats and 3 microwaves are kept, joined by ", ", while "0" kitchens is dropped.
            Assert.Equal("40 study seats, 3 microwaves", points[0].Subtitle);
            // Neither "many" nor "-2" yields any facility, so the subtitle is empty.
            Assert.Equal("", points[1].Subtitle);
            // With no layers, the point gets the default icon.
            Assert.Equal(LMPointIcon.Default, points[1].Icon);
        }

        [Fact]
        public void TurningAPointLayerOffOrOnInTheLayerMenuRemovesOrAddsItInTheMapsVisiblePointLayers()
        {
            var visible = AppRun.OnUi(() =>
            {
                // The page's content is an AbsoluteLayout with exactly one layer menu and one
                // CustomMap; Single throws if either is missing or doubled.
                var views = ((AbsoluteLayout)new POIMapPage().Content).Children;
                var menu = views.OfType<MapLayerMenu>().Single();
                var layer = views.OfType<CustomMap>().Single().MainLayer;
                var seen = new List<string[]>();
                menu.SetLayerVisibility("Studies", false);
                // ToArray copies each state, so later toggles cannot change earlier snapshots.
                seen.Add(layer.PointsVisibilityConfiguration.ToArray());
                // "Satellite" is not a point layer, so the visible point layers must stay as they
                // were.
                menu.SetLayerVisibility("Satellite", true);
                seen.Add(layer.PointsVisibilityConfiguration.ToArray());
                menu.SetLayerVisibility("Studies", true);
                seen.Add(layer.PointsVisibilityConfiguration.ToArray());
                return seen;
            });

            Assert.Equal(new[] { "Administrative", "FoodAndEntertainment", "Other" }, visible[0]);
            Assert.Equal(visible[0], visible[1]);
            // The layer turned back on is added at the end, not returned to its earlier place.
            Assert.Equal(new[] { "Administrative", "FoodAndEntertainment", "Other", "Studies" }, visible[2]);
        }
    }
}
