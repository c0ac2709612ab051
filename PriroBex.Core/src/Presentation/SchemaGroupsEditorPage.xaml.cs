/*
 * Editor page whose constructor inflates the XAML and then adds one SelectableGroupRowView per
 * entry of a list it creates itself, with each row bound to its group, to
 * _SelectableGroupRowViewListLayout.
 */
using PriroBex.Core.Dependencies;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;

using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PriroBex.Core.Presentation
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class SchemaGroupsEditorPage : SafeContentPage
    {
        public SchemaGroupsEditorPage()
        {
            InitializeComponent();
                        
            List<SchemaStudentGroupWithCourseEvents> filteredGroupTreeNodeViewModels = new List<SchemaStudentGroupWithCourseEvents>();

            foreach (var group in filteredGroupTreeNodeViewModels)
            {
                var selectableGroupRowView = new SelectableGroupRowView()
                {
                    BindingContext = group
                };

                _SelectableGroupRowViewListLayout.Children.Add(selectableGroupRowView);
            }
        }

    }
}
