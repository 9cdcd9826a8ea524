/*
 * Applies a bound Color to a ProgressBar's progress drawable as a color filter, picking the filter
 * API by the device's Android version.
 */
using System;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;

namespace Velbezo.Droid.Converter
{
     /// <summary>
     /// A binding for the tint color of a ProgressBar.
     /// </summary>
     public class TintColorMvxTargetBinding : MvxTargetBinding<ProgressBar, Color>
     {
         public TintColorMvxTargetBinding(ProgressBar target)
             : base(target)
         {
         }

         /// <summary>
         /// Values flow only from the view model to the bar; nothing is read back.
         /// </summary>
         public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

         protected override void SetValue(Color value)
         {
             // Android 10 (Q) and later take a BlendModeColorFilter; older versions use the
             // PorterDuff overload with the same SrcAtop blending.
             if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
             {
                Target.ProgressDrawable.SetColorFilter(new BlendModeColorFilter(value, BlendMode.SrcAtop));
             }
             else
             {
                 Target.ProgressDrawable.SetColorFilter(value, PorterDuff.Mode.SrcAtop);
             }
         }
     }
}
