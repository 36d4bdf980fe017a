/*
 * Declares an async source of menus for each domain. GetMenu returns the items of one menu type,
 * optionally under a path, and GetMenuOptions returns that type's options. Both default to
 * eMenuType.Main when no type is given.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DORRIMEX.CMS.Common
{
    // eMenuType shared enum
    public enum eMenuType
    {
        Main,
        TopBar,
        SiteMap,
        Socials,
        Partners,
        RawMenu,
        WebsiteVersion
    }

    // Interface for menu service abstraction
    public interface IMenuService
    {
        Task<List<MenuItem>> GetMenu(string domain, eMenuType type = eMenuType.Main, string path = null);
        Task<MenuOptions> GetMenuOptions(string domain, eMenuType type = eMenuType.Main);
    }
}
