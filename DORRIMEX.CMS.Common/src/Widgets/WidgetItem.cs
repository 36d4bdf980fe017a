/*
 * One entry in a widget's item list: texts, a link and its new-window flag, ordering, image URLs
 * and ids, three alt descriptions and two flags. Show and Allow default to false, and the ids are
 * nullable, so an unset id reads as null rather than 0.
 */
namespace DORRIMEX.CMS.Common.Widgets
{
    public class WidgetItem
    {
        public int? Id { get; set; }
        public string Title { get; set; }
        public string Desc { get; set; }
        public string ShortDesc { get; set; }
        public string Url { get; set; }
        public string Class { get; set; }
        public bool UrlNewWindow { get; set; }
        public bool Show { get; set; }
        public int Order { get; set; }
        public string ImageUrl { get; set; }
        public string ThumbnailImageUrl { get; set; }
        public string LogoImageUrl { get; set; }
        public int? WebImageID { get; set; }
        public string AltDesc1 { get; set; }
        public string AltDesc2 { get; set; }
        public string AltDesc3 { get; set; }
        public bool Allow { get; set; }
    }

    
}
