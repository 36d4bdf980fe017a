/*
 * Lists article kinds: News plus Facebook, Instagram, Twitter and YouTube.
 */
namespace DORRIMEX.CMS.Common.Widgets
{
    public enum eNewsArticleType
    {
        News,
        Facebook,
        Instagram,
        Twitter,
        YouTube
    }
}
