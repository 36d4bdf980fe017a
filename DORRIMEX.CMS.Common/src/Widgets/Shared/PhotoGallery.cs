/*
 * A page widget holding photos, each with a title, order number, image and thumbnail URL;
 * EventInfo holds one directly as its Gallery.
 */
using DORRIMEX.CMS.Common.DTOs.Product;
using DORRIMEX.CMS.Common.Widgets;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.Widgets.Shared
{
    public class PhotoGallery : PageWidget
    {
        public class PhotoDTO
        {
            public string Title { get; set; }
            public int Order { get; set; }
            public string Url { get; set; }
            public string ThumbnailUrl { get; set; }
        }

        public List<PhotoDTO> Photos { get; set; }        
    }
}
