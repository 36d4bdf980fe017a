using System.Linq;
using System.Text.Json.Serialization;

namespace DORRIMEX.CMS.Common.Widgets
{
    /// <summary>
    /// Page Sections are Widgets from the Core Domain.
    /// Each Widget has a corresponding site JSON Catalog class. With the exception of where
    /// the logic is better placed in The Core domain (i.e. API calls, long-running
    /// or multi-step processing), Widget properties should only contain generic data that can be used
    /// by any website using this CMS system.
    /// </summary>
    public class PageWidget
    {
        /// <summary>
        /// Written into the JSON so PageWidgetListJsonConverter can rebuild the concrete subclass;
        /// it is the full type name, so renaming or moving a widget class breaks stored JSON.
        /// </summary>
        public virtual string TypeDiscriminator { get { return GetType().FullName; } }
                
        public string Title { get; set; }
        public string Template { get; set; }
        public string Desc { get; set; }
        public bool ShowHeader { get; set; }
        public string Html { get; set; }
        public string Class { get; set; }
        public string Map { get; set; }
        public string Alt1 { get; set; }

        // Only use this to hide Section from render            
        public virtual bool Show()
        {
            return ShouldRender;
        }

        /// <summary>
        /// Defaults to true, so widgets render unless this is switched off.
        /// </summary>
        public bool ShouldRender { get; set; } = true;

    }
}
