/*
 * One resource entry: its content text, which starts empty, a load-first flag and an order number.
 */
namespace DORRIMEX.CMS.Common
{
    public class ExternalResource
    {
        public bool LoadFirst { get; set; }
        public string Content { get; set; } = "";
        public int Order { get; set; }
    }
}
