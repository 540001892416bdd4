/*
 * Callbacks for a rewarded video loading, failing to load, being shown, being watched to the end
 * with its reward, and being closed.
 */
namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        /// <summary>
        /// Called when a rewarded video is loaded.
        /// </summary>
        void onRewardedVideoLoaded();
        /// <summary>
        /// Called when a rewarded video has failed to load.
        /// </summary>
        void onRewardedVideoFailedToLoad();
        /// <summary>
        /// Called when a rewarded video is shown.
        /// </summary>
        void onRewardedVideoShown();
        /// <summary>
        /// Called when a rewarded video has been watched to the end, with the reward amount and name.
        /// </summary>
        void onRewardedVideoFinished(int amount, string name);
        /// <summary>
        /// Called when a rewarded video is closed.
        /// </summary>
        void onRewardedVideoClosed();
    }
}
