using DORRIMEX.CMS.Common.Widgets;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace DORRIMEX.CMS.Common
{
    /// <summary>
    /// One page in the site catalog; its widgets are read and written through
    /// PageWidgetListJsonConverter so each keeps its concrete type.
    /// </summary>
    public class CatalogPage
    {
        /// <summary>
        /// The text that shows in the URL
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// Page identity, separate from Name, so the URL text can change while the Id stays.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The layout used to render this page
        /// </summary>
        public string Layout { get; set; }

        /// <summary>
        /// The Razor view used to render the body
        /// </summary>
        public string Template { get; set; } = "";

        /// <summary>
        /// The text used in search result listings
        /// </summary>
        public string Title { get; set; } = "";

        /// <summary>
        /// Content to populate the Razor view with
        /// </summary>
        [JsonConverter(typeof(PageWidgetListJsonConverter))]
        public List<PageWidget> Widgets { get; set; }

        /// <summary>
        /// Language versions of above page widgets
        /// </summary>
        public List<LanguagesDTO> Languages { get; set; }

        /// <summary>
        /// Page content to display below above widgets
        /// </summary>
        public CatalogPage SubPage { get; set; }


        /// <summary>
        /// Holds the widget list for one language; its Widgets use the same converter so translated
        /// widgets keep their concrete types.
        /// </summary>
        public class LanguagesDTO
        {
            public string IsoLanguageCode { get; set; }

            [JsonConverter(typeof(PageWidgetListJsonConverter))]
            public List<PageWidget> Widgets { get; set; }
        }
    }
}
