/*
 * Settings for the menu area: a name, image, postcode and account link, plus four show/hide flags
 * that all default to false.
 */
namespace DORRIMEX.CMS.Common
{
    public class MenuOptions
    {
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public string Postcode { get; set; }
        public string AccountUrl { get; set; }
        public bool HideLoginRegister { get; set; }
        public bool HideWeather { get; set; }
        public bool HideMainMenu { get; set; }
        public bool ShowLangSelector { get; set; }
    }
}
