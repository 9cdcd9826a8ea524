/*
 * Keeps one view model in memory across an activity recreation, keyed by a fresh GUID written into
 * the saved-state bundle. Cache stores the model and that key. GetAndClear always empties the slot
 * and returns the model only when the bundle carries the same key. A missing, stale or foreign
 * bundle therefore yields null.
 */
using Android.OS;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using System;

namespace Velbezo.Droid
{
    [Preserve(AllMembers = true)]
    public class OverrideSingleViewModelCache : IMvxSingleViewModelCache
    {
        private const string BundleCacheKey = "__mvxVMCacheKey";
        private string _currentCacheKey;
        private IMvxViewModel _viewModel;

        public void Cache(IMvxViewModel toCache, Bundle bundle)
        {
            if (toCache == null)
                return;

            _currentCacheKey = Guid.NewGuid().ToString();
            _viewModel = toCache;

            bundle.PutString(BundleCacheKey, _currentCacheKey);
        }

        public IMvxViewModel GetAndClear(Bundle bundle)
        {
            IMvxViewModel result = _viewModel;
            _viewModel = null;

            string cacheKey = bundle?.GetString(BundleCacheKey);

            if (cacheKey != null
                && cacheKey == _currentCacheKey
                && result != null)
            {
                return result;
            }

            return null;
        }
    }
}
