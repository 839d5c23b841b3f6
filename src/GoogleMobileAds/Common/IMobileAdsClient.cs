namespace GoogleMobileAds.Common
{
    /// <summary>
    /// These settings apply to the whole SDK rather than to a single ad. Initialize must come
    /// first, before any ad is created.
    /// </summary>
    public interface IMobileAdsClient
    {
        /// <summary>
        /// Initialization method for the Google Mobile Ads SDK. It should be called before
        /// any Ad is instantiated.
        /// </summary>
        void Initialize(string appId);

        /// <summary>
        /// Set the application volume. The ad volume should match the app's volume
        /// </summary>
        void SetApplicationVolume(float volume);

        /// <summary>
        /// Set the default mute setting. It should be set to true if the game is muted.
        /// </summary>
        void SetApplicationMuted(bool muted);
    }
}
