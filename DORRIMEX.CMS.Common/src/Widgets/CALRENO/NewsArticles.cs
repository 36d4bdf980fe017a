/*
 * A page widget holding a list of articles, each tagged with one of five source types and carrying
 * a date, texts, image and thumbnail URLs and a numeric colour.
 */
using System;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common.Widgets.CALRENO
{
    public class NewsArticles : PageWidget
    {
        public enum eNewsArticleType
        {
            News,
            Facebook,
            Instagram,
            Twitter,
            YouTube
        }

        public List<Article> Articles { get; set; }

        public class Article
        {
            public int Id { get; set; }
            public DateTime StoryDate { get; set; }
            /// <summary>
            /// The "/" in the format is the culture's date separator, and day and month always take
            /// two digits.
            /// </summary>
            public string StoryDateFormatted=> StoryDate.ToString("dd/MM/yyyy");

            public eNewsArticleType NewsType { get; set; }

            public string ExternalUrl { get; set; }
            public string Teaser { get; set; }
            public string BodyText { get; set; }
            public List<string> ImageUrls { get; set; }

            public List<string> ThumnailUrls { get; set; }
            public int Color { get; set; }

            /// <summary>
            /// The enum name as text, so YouTube gives "YouTube".
            /// </summary>
            public string Type=> NewsType.ToString();
        }
    }


}
