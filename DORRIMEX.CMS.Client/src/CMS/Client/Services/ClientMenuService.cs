/*
 * Fetches menu data from the host's Menu API through the injected HttpClient and deserializes the
 * JSON replies: GetMenu returns the item list, and GetMenuOptions returns null when the reply body
 * is empty.
 */
using DORRIMEX.CMS.Common;
using System;
using System.Collections.Generic;

namespace CMS.Client.Services
{
    public class ClientMenuService : IMenuService
    {
        private readonly HttpClient _httpClient;

        public ClientMenuService(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public async Task<List<MenuItem>> GetMenu(string domain, eMenuType type = eMenuType.RawMenu, string? path = null)
        {
            
            // The three values are interpolated straight into the query string, so a null path
            // sends an empty path parameter.
            var response = await _httpClient.GetAsync($"/api/Menu/GetMenu?domain={domain}&menuType={type}&path={path}");
            var menu = await response.Content.ReadFromJsonAsync<List<MenuItem>>();
            return menu;
        }

        public async Task<MenuOptions?> GetMenuOptions(string domain, eMenuType type = eMenuType.RawMenu)
        {
            var response = await _httpClient.GetAsync($"/api/Menu/GetMenuOptions?domain={domain}&menuType={eMenuType.WebsiteVersion}");
            var content = await response.Content.ReadAsStringAsync();
            // An empty body means there are no options to read, and returning here keeps it from
            // reaching the JSON reader.
            if (string.IsNullOrEmpty(content))
            {
                return null;
            }
            var menuOptions = await response.Content.ReadFromJsonAsync<MenuOptions>();
            return menuOptions;
        }
    }
}
