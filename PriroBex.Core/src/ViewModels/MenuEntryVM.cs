/*
 * View-model for one menu row, holding a display name, an image, and an Action to invoke for that
 * entry.
 */
using System;
using Xamarin.Forms;

namespace PriroBex.Core.ViewModels
{
    public class MenuEntryVM
    {    
        /// <summary>
        /// Property names as strings, matching the three properties below, for code that refers to
        /// them by name.
        /// </summary>
        public const string NameProperty = "Name";
        public const string ImageSourceProperty = "ImageSource";
        public const string ActionProperty = "Action";

        public MenuEntryVM()
        {
        }
        
        public string Name
        {
            get;
            set;
        }
        public ImageSource ImageSource
        {
            get;
            set;
        }

        public Action Action
        {
            get;
            set;
        }
    }
}
