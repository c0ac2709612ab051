/*
 * Fills a layout loaded from XAML with one selectable row view per schema course event, each row
 * bound to its course.
 */
using PriroBex.Core.Model;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
	public partial class SchemaCoursesEditorPage : SafeContentPage
	{
		public SchemaCoursesEditorPage()
		{
			// Runs first so the layout field named in XAML exists before rows are added to it.
			InitializeComponent();

			List<SchemaCourseEventWithGroups> courses = new List<SchemaCourseEventWithGroups>();

			foreach (var course in courses)
			{
				SelectableCourseRowView selectableCourseRowView = new SelectableCourseRowView()
				{
					BindingContext = course
				};
				_SelectableCourseRowViewListLayout.Children.Add(selectableCourseRowView);
			}
		}
	}
}
