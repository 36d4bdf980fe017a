/*
 * Declares an empty configuration class with no members or behaviour.
 */
namespace DORRIMEX.CMS.Client.Services
{
    public class AppConfiguration
    {
    }
}
