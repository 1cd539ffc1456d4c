namespace Dorriro.MobApp.SYROLIX
{
    /// <summary>
    /// App-wide settings.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Id of the app in the crash and update service.
        /// </summary>
        public const string HOCKEYAPP_APPID = "00000000000000000000000000000000";

        /// <summary>
        /// Length of the page animations, in milliseconds.
        /// </summary>
        public const int AnimationSpeed = 250;
    }
}
