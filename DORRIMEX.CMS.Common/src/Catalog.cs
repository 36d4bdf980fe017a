/*
 * Holds one site's settings and content: a template name, five menu lists, menu options, login
 * data (one entry plus a keyed set), wildcard routes, languages, extra modules, news articles and
 * external resources.
 */
using DORRIMEX.CMS.Common.Widgets.Account;
using System.Collections.Generic;

namespace DORRIMEX.CMS.Common
{
    public class Catalog
    {
        public string Template { get; set; }

        public List<MenuItem> MainMenu { get; set; }
        public List<MenuItem> TopBar { get; set; }
        public List<MenuItem> SiteMap { get; set; }
        public List<MenuItem> Socials { get; set; }
        public List<MenuItem> Partners { get; set; }
        public MenuOptions MenuOptions { get; set; }
        public LoginInfo LoginInfo { get; set; }
        public Dictionary<string, LoginInfo> LoginInfos { get; set; }
        public List<string> WildCardRoutes { get; set; }
        public List<string> Languages { get; set; }

        /// <summary>
        /// Only this list starts empty; every other list and object here stays null until assigned.
        /// </summary>
        public List<ExternalResource> ExternalResources { get; set; } = new();

        public List<string> AdditionalModules { get; set; }

        public List<Widgets.NewsWidget> NewsArticles { get; set; }
    }
}
