/*
 * Lets a worker acknowledge a cancel request that may be null, and reports whether one existed.
 */
using Ixvizo.Threading;

namespace Ixvizo.Threading
{
    public static class CancelRequestExt
    {
        public static bool AcknowladgeNotNull(this CancelRequest cancelRequest)
        {
            if (cancelRequest != null)
            {
                cancelRequest.Acknowladge();
                return true;
            }

            return false;
        }
    }
}
