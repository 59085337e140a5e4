namespace Torritix.Services.PHome.Localization.UI
{
    /// <summary>
    /// English texts of the troubleshooting labels
    /// </summary>
    public static class TroubleshootingCredentails
    {
        /// <summary>
        /// The same English text whatever the current UI culture.
        /// </summary>
        public static string LBL_ERROR_DST_START_TIME
        {
            get { return "The next run falls in the hour skipped when daylight saving time starts. Please choose another time."; }
        }
    }
}
