using System.CodeDom.Compiler;
using System.Linq;
using PriroBex.Core.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
    [XamlFilePath("Presentation/Pages/DetailPages/Campusbuss/CampusbussV2TimetableSectionView.xaml")]
    public class CampusbussV2TimetableSectionView : ContentView
    {
        public CampusbussV2TimetableSectionView(TimeTableRoute timeTableRoute)
        {
            InitializeComponent();

            BindingContext = new TimeTableRouteModel(timeTableRoute);

            if (timeTableRoute.Instances != null && timeTableRoute.Instances.Any())
            {
                var stops = timeTableRoute.Instances.Where(i => i.Stops != null && i.Stops.Any())
                    .SelectMany(i => i.Stops).Select(s => s.StopName).Distinct().ToArray();

                //A dictionary maps a stop to its index
                var stopIndex = new System.Collections.Generic.Dictionary<string, int>();
                for (var j = 0; j < stops.Length; j++)
                {
                    stopIndex[stops[j]] = j;
                }

                var row = 0;
                foreach (var stop in stops)
                {
                    var label = new Label { Text = stop, FontAttributes = FontAttributes.Bold };
                    _TimeTableGrid.Children.Add(label, 0, row++);
                }


                int column = 1;
                foreach (var instance in timeTableRoute.Instances)
                {
                    if (instance.Stops != null && instance.Stops.Any())
                    {
                        foreach (var stop in instance.Stops)
                        {
                            var columnStopIndex = stopIndex[stop.StopName];

                            var label = new Label { Text = stop.StopTime, HorizontalTextAlignment = TextAlignment.Center };
                            _TimeTableGrid.Children.Add(label, column, columnStopIndex);
                        }

                        column++;
                    }
                }
            }
        }

        public class TimeTableRouteModel
        {
            private TimeTableRoute _TimeTableRoute;

            public TimeTableRouteModel(TimeTableRoute timeTableRoute)
            {
                _TimeTableRoute = timeTableRoute;
            }

            public string Title => _TimeTableRoute?.Title;
        }

        #region Xaml Fields

        // ReSharper disable InconsistentNaming
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Grid _TimeTableGrid;
        // ReSharper restore InconsistentNaming

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent()
        {
            this.LoadFromXaml(typeof(CampusbussV2TimetableSectionView));
            _TimeTableGrid = this.FindByName<global::Xamarin.Forms.Grid>("_TimeTableGrid");
        }

        #endregion
    }
}
