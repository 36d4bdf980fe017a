/*
 * A menu entry that can nest children in SubItems, so a menu forms a tree, and can also name a
 * parent through the nullable ParentID.
 */
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common
{
    public class MenuItem
    {
        /// <summary>
        /// An unset ShowOn reads as All, the first value (0).
        /// </summary>
        public enum eShowOn
        {
            All,
            Small,
            Medium,
            Large,
            SmallOnly
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public bool NewWindow { get; set; }
        /// <summary>
        /// Null unless assigned, so code that walks the tree has to allow for that.
        /// </summary>
        public List<MenuItem> SubItems { get; set; }
        public bool Active { get; set; }
        public eShowOn ShowOn { get; set; }
        public int? ParentID { get; set; }
        public string Classes { get; set; }
        public string LinkItemID { get; set; }
        public string ImageUrl { get; set; }
        public string IconName { get; set; }
    }
}
