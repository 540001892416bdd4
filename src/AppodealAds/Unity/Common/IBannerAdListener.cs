/*
 * Callbacks for a banner ad loading, failing to load, being shown or being clicked; they carry no
 * details, only the event itself.
 */
namespace AppodealAds.Unity.Common
{
    public interface IBannerAdListener
    {
        /// <summary>
        /// Called when a banner is loaded.
        /// </summary>
        void onBannerLoaded();
        /// <summary>
        /// Called when a banner has encountered an error.
        /// </summary>
        void onBannerFailedToLoad();
        /// <summary>
        /// Called when a banner is shown.
        /// </summary>
        void onBannerShown();
        /// <summary>
        /// Called when the user clicks a banner.
        /// </summary>
        void onBannerClicked();
    }
}
