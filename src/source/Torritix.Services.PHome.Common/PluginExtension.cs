using System.Globalization;

namespace Torritix.Services.PHome.Common
{
    public static class PluginExtension
    {
        /// <summary>
        /// Gives the culture to format dates with: the specific culture of a neutral culture (ja gives ja-JP), a specific culture as it is
        /// </summary>
        public static CultureInfo GetCultureForDateFormatting(CultureInfo cultureInfo)
        {
            // A specific culture comes back as the same instance, not a copy.
            return cultureInfo.IsNeutralCulture ? CultureInfo.CreateSpecificCulture(cultureInfo.Name) : cultureInfo;
        }
    }
}
