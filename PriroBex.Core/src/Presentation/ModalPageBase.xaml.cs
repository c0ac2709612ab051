/*
 * A base page that, when opened as modal, adds a Close toolbar item. The item pops the top page of
 * the modal stack, and only logs when that stack is empty.
 */
using System.Threading.Tasks;
using PriroBex.Core.Dependencies;
using PriroBex.Core.Presentation.CustomViews;
using PriroBex.Core.Service;
using Xamarin.Forms;

namespace PriroBex.Core.Presentation
{
	public class ModalPageBase : SafeContentPage
    {
		public ModalPageBase(bool modal)
		{
			if (modal)
            {
				var closeToolbarItem = new ToolbarItem(PriroBexResources.Action_Close, null, async () => 
                {                    
                    await CloseAsync();
                });            
				ToolbarItems.Add(closeToolbarItem);
            }
		}

		protected async Task CloseAsync()
		{
			// Checking the stack first avoids popping when this page was pushed normally rather
			// than shown modally.
			if (Navigation.ModalStack.Count > 0)
			{
				await Navigation.PopModalAsync();
			}
			else
			{
				ServiceFactory.Instance.LogService.DLog(GetType().Name + ": No modal view could be dismissed", LogTag.GENERAL);
			}
		}
    }
}
