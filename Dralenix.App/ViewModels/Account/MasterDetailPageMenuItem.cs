using System;

namespace Dralenix.App.ViewModels.Account
{
    /// <summary>
    /// The group a menu item is listed under.
    /// </summary>
    public enum GroupName
    {
        None,
        BusinessManager
    }

    /// <summary>
    /// One row of the home, settings and settings-and-info menus.
    /// </summary>
    public class MasterDetailPageMenuItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }

        /// <summary>
        /// A FontAwesome name for FontAwesomeConverter, e.g. "fas, Bus".
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// The page the item opens.
        /// </summary>
        public Type TargetType { get; set; }

        /// <summary>
        /// When set, the item opens this address in the browser instead of a page.
        /// </summary>
        public string Link { get; set; }

        public GroupName Group { get; set; }
        public bool MenuScreen { get; set; }

        /// <summary>
        /// Items that need a signed-in user are left out of the menu for guests.
        /// </summary>
        public bool RequiresLogin { get; set; }

        /// <summary>
        /// Tapping the item signs the user out first.
        /// </summary>
        public bool Logout { get; set; }
    }
}
