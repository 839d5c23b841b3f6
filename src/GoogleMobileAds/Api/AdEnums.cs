namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The position in the view where the ad should be placed.
    /// </summary>
    public enum AdPosition
    {
        Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center
    };

    /// <summary>
    /// The gender of a user.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown is pinned to 0, so default(Gender) is Unknown. Male is 1 and Female is 2.
        /// </summary>
        Unknown = 0, Male, Female
    }

    /// <summary>
    /// Native ad types.
    /// </summary>
    public enum NativeAdType
    {
        CustomTemplate
    }
};
