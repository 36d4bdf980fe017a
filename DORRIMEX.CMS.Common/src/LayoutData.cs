/*
 * Carries a subset of what Catalog holds: the site map, social and partner menus plus external
 * resources, all null until set.
 */
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common
{
    public class LayoutData
    {
        public List<MenuItem> SiteMap { get; set; }
        public List<MenuItem> Socials { get; set; }
        public List<MenuItem> Partners { get; set; }
        public List<ExternalResource> ExternalResources { get; set; }      
    }

    
}
