/*
 * A general page widget with hero images for desktop and mobile, two header texts, main text, a
 * logo and a video link.
 */
namespace DORRIMEX.CMS.Common.Widgets.Shared
{
    public class BasicPageInfo : PageWidget
    {
        public string HeroImageUrl { get; set; }
        public string HeroMobileImageUrl { get; set; }
        public string HeaderText1 { get; set; }
        public string HeaderText2 { get; set; }
        public string MainText { get; set; }
        public string LogoImageUrl { get; set; }
        public string VideoUrl { get; set; }
    }
}
