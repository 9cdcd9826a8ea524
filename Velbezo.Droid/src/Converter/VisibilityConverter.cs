/*
 * Maps a bool to MvxVisibility, where an optional parameter decides whether false hides or
 * collapses the view.
 */
using MvvmCross.Plugin.Visibility;
using MvvmCross.UI;
using System;
using System.Globalization;

namespace Velbezo.Droid.Converter
{
    public class VisibilityConverter : MvxBaseVisibilityValueConverter<bool>
    {
        protected override MvxVisibility Convert(bool value, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                if (value) return MvxVisibility.Visible;
                return MvxVisibility.Collapsed;
            }
            // Only the exact text "hidden" gives Hidden for false; any other parameter returns
            // Collapsed even when value is true.
            if (parameter.ToString() == "hidden")
            {
                if (value) return MvxVisibility.Visible;
                return MvxVisibility.Hidden;
            }
            return MvxVisibility.Collapsed;
        }

    }
}
