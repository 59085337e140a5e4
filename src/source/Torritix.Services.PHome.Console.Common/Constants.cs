/*
 * Holds shared constants: a page size of 50, a masked password placeholder and a key prefix
 * string.
 */
namespace Torritix.Services.PHome.Console.Common
{
    public class Constants
    {
        public const int PAGE_SIZE = 50;

        public const string DUMMY_PASSWORD = "**********";
        public const string TORRITIX_UPDATE_SOFTWARE_KEY = "TorritixUpdateSoftware_";
    }
}
