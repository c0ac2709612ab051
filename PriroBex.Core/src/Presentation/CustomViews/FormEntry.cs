/*
 * An Entry under its own type, adding no members.
 */
using Xamarin.Forms;
namespace PriroBex.Core.Presentation.CustomViews
{
    public class FormEntry : Entry
    {

    }
}
