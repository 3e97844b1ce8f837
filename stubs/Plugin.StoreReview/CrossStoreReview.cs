// Stand-in for Plugin.StoreReview (package Plugin.StoreReview, not served here), written from
// LanteTor's MainPageViewModel: this machine has no app store, so review requests are not supported.
using System;
using System.Threading.Tasks;

namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
        private static readonly StoreReview _current = new StoreReview();

        /// <summary>
        /// False: there is no app store on this machine.
        /// </summary>
        public static bool IsSupported
        {
            get { return false; }
        }

        /// <summary>
        /// The review service.
        /// </summary>
        public static StoreReview Current
        {
            get { return _current; }
        }
    }

    public class StoreReview
    {
        /// <summary>
        /// Asks the store to prompt for a review; there is no store here, so it fails.
        /// </summary>
        public Task RequestReview(bool testMode)
        {
            return Task.FromException(new NotSupportedException("There is no app store on this machine."));
        }
    }
}
