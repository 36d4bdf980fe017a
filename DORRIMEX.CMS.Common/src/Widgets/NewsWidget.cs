/*
 * A page widget for one news story: images, a video link, story date and type, teaser, colour and
 * page link, plus hero, header, main-text and logo fields matching BasicPageInfo.
 * Catalog.NewsArticles holds a list of these.
 */
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.Widgets
{
    public class NewsWidget : PageWidget
    {
        public int? MainImageID { get; set; }
        public string MainImageUrl { get; set; }
        /// <summary>
        /// Starts empty, unlike MainImageUrl, which stays null until set.
        /// </summary>
        public List<string> MainImageUrls { get; set; } = new List<string>();
        public string VideoUrl { get; set; }
        public DateTime StoryDate { get; set; }

        public eNewsArticleType NewsType { get; set; }

        public string ExternalUrl { get; set; }
        public string Teaser { get; set; }
        public string Color { get; set; }

        public string PageURL { get; set; }

        public string HeroImageUrl { get; set; }
        public string HeroMobileImageUrl { get; set; }
        public string HeaderText1 { get; set; }
        public string HeaderText2 { get; set; }
        public string MainText { get; set; }
        public string LogoImageUrl { get; set; }
    }
}
