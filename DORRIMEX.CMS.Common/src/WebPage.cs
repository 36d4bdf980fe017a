/*
 * Bundles what rendering one page draws on: the layout as a Type, the site catalog, the page
 * itself and three URL strings.
 */
using System;
using DORRIMEX.CMS.Common.Widgets;

namespace DORRIMEX.CMS.Common
{
    public class WebPage
    {
        public Type Layout { get; set; }
        public Catalog Catalog { get; set; }
        public CatalogPage Page { get; set; }

        public string FullUrl { get; set; }
        public string Domain { get; set; }
        public string Url { get; set; }

        public WebPage()
        {            
        }
    }
}
