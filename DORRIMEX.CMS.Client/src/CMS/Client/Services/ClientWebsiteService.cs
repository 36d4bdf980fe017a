/*
 * Turns CMS template names into component types by rewriting each name into an assembly-qualified
 * type name and loading it with Type.GetType. Widget and page templates each map a leading prefix
 * to a module's namespace and assembly. Neither method touches WebPage or CurrentIsoLanguage,
 * which are plain settable state.
 */
using Blazored.LocalStorage;
using DORRIMEX.CMS.Common;
using DORRIMEX.CMS.Common.Interfaces;
using System;

namespace CMS.Client.Services
{
    public class ClientWebsiteService: IWebsiteService
    {
        public WebPage WebPage { get; set; }
        public string CurrentIsoLanguage { get; set; }

        /// <summary>
        /// Example: "TrackEntry.Foo" becomes "DORRIMEX.CMS.Module.TrackEntry.Widgets.Foo,
        /// DORRIMEX.CMS.Module.TrackEntry". Returns null when the type cannot be found.
        /// </summary>
        public Type GetWidgetType(string template)
        {
            if (template.StartsWith("DisplayCar."))
            {
                // Replace removes every occurrence of the text, not only the leading prefix.
                template = template.Replace("DisplayCar.", "");
                template = "DORRIMEX.CMS.Module.DisplayVehicle.Widgets." + template + ", DORRIMEX.CMS.Module.DisplayVehicle";
            }
            else if (template.StartsWith("Shop."))
            {
                // Type.GetType matches names case-sensitively by default, so this one exact name
                // gets its casing rewritten before the prefix is stripped.
                if (template == "Shop.SAF._ESign")
                {
                    template = "Shop.SAF._eSign";
                }
                template = template.Replace("Shop.", "");
                template = "DORRIMEX.CMS.Module.Shop.Widgets." + template + ", DORRIMEX.CMS.Module.Shop";
            }
            else if (template.StartsWith("Checkout."))
            {
                // Unlike the other prefixes, Checkout. is kept: Checkout.Summary becomes
                // DORRIMEX.CMS.Module.Shop.Widgets.Checkout.Summary in the Shop assembly.
                template = "DORRIMEX.CMS.Module.Shop.Widgets." + template + ", DORRIMEX.CMS.Module.Shop";
            }
            else if (template.StartsWith("TrackEntry."))
            {
                template = template.Replace("TrackEntry.", "");
                template = "DORRIMEX.CMS.Module.TrackEntry.Widgets." + template + ", DORRIMEX.CMS.Module.TrackEntry";
            }
            else if (!template.StartsWith("DORRIMEX.CMS"))
            {
                // Names that already start with DORRIMEX.CMS reach Type.GetType unchanged. Any
                // other name is treated as a shared widget: Banner becomes
                // DORRIMEX.CMS.Shared.UI.Widgets.Banner, DORRIMEX.CMS.Shared.UI.
                template = "DORRIMEX.CMS.Shared.UI.Widgets." + template + ", DORRIMEX.CMS.Shared.UI";
            }

            var type = Type.GetType(template);
            return type;
        }

        /// <summary>
        /// Unlike GetWidgetType, an unmatched name gets no default namespace and goes to
        /// Type.GetType as given, which returns null if no such type is found.
        /// </summary>
        public Type GetPageType(string template)
        {
            if (template.StartsWith("Circuits_2021") || template.StartsWith("Shared"))
            {
                // Circuits_2021 and Shared names keep their prefix as a sub-namespace, so
                // Shared.Home becomes DORRIMEX.CMS.Shared.UI.Pages.Shared.Home.
                template = "DORRIMEX.CMS.Shared.UI.Pages." + template + ", DORRIMEX.CMS.Shared.UI";
            }
            else if (template.StartsWith("DisplayCar"))
            {
                template = template.Replace("DisplayCar.", "");
                // The check tests the prefix without its dot, but only the dotted form is
                // stripped.
                template = "DORRIMEX.CMS.Module.DisplayVehicle.Pages." + template + ", DORRIMEX.CMS.Module.DisplayVehicle";
            }
            else if (template.StartsWith("Shop_2024"))
            {
                template = template.Replace("Shop_2024.", "");
                template = "DORRIMEX.CMS.Module.Shop.Pages." + template + ", DORRIMEX.CMS.Module.Shop";
            }
            else if (template.StartsWith("TrackEntry"))
            {
                template = template.Replace("TrackEntry.", "");
                template = "DORRIMEX.CMS.Module.TrackEntry.Pages." + template + ", DORRIMEX.CMS.Module.TrackEntry";
            }

            var type = Type.GetType(template);
            return type;
        }
    }
}
