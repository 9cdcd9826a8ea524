/*
 * Bridges the Java onAdLoaded(AppOpenAd) callback to a virtual C# method that subclasses override
 * to receive a loaded app-open ad. The Register attribute names GetOnAdLoadedHandler as the
 * connector. It lazily builds one shared JNI delegate. Through that delegate, n_onAdLoaded wraps
 * both native handles as managed objects without taking ownership and calls the override.
 */
using System;
using Android.Gms.Ads;
using Android.Gms.Ads.AppOpen;
using Android.Runtime;

namespace Android.Gms.Ads.Hack
{
    public abstract class FixedAppOpenAdLoadCallback : AppOpenAd.AppOpenAdLoadCallback
    {
        private static Delegate cb_onAdLoaded;

        [global::Android.Runtime.Register("onAdLoaded", "(Lcom/google/android/gms/ads/appopen/AppOpenAd;)V", "GetOnAdLoadedHandler")]
        public virtual void OnAdLoaded(global::Android.Gms.Ads.AppOpen.AppOpenAd appOpenAd)
        {

        }

        private static Delegate GetOnAdLoadedHandler()
        {
            if (cb_onAdLoaded == null)
            {
                cb_onAdLoaded = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_onAdLoaded);
            }

            return cb_onAdLoaded;
        }

        private static void n_onAdLoaded(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            var callback = global::Java.Lang.Object.GetObject<FixedAppOpenAdLoadCallback>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var appOpenAd = global::Java.Lang.Object.GetObject<AppOpenAd>(native_p0, JniHandleOwnership.DoNotTransfer);
            callback.OnAdLoaded(appOpenAd);
        }
    }
}
