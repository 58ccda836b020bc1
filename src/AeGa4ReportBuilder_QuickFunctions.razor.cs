using Microsoft.AspNetCore.Components;
using System.Linq.Expressions;
using Syncfusion.Blazor.DropDowns;
namespace PririTia
{
    [Route("/quickfunctions")]
    public partial class QuickFunctions : ComponentBase
    {
        private PopupWindow popupWindow;

        private aeTable table;

        private string selectedValue;

        /// <summary>
        /// Protected so the page's razor markup can read it.
        /// </summary>
        protected bool isBusy;

        /// <summary>
        /// The value type is string[], so each list box reports its selection as an array of the
        /// picked string items.
        /// </summary>
        private SfListBox<string[], string> firstListBox;

        private SfListBox<string[], string> secondListBox;

        private SfListBox<string[], string> thirdListBox;

        private SfListBox<string[], string> fourthListBox;
    }
}
