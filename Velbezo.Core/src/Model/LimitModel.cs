/*
 * A selectable limit option whose colours follow its checked state and the night-mode setting. The
 * label combines the name with the limit shown to one decimal place. Checking it sets the primary
 * background with white text, and unchecking restores the defaults, which are recomputed from
 * SettingsService.IsNightMode on every read.
 */
using System.Drawing;
using MvvmCross.ViewModels;

namespace Velbezo.Core.Model
{
    public class LimitModel : MvxViewModel
    {
        bool _isChecked;
        Color _backgroundColor;
        Color _textColor;

        public LimitModel(string name, double limit)
        {
            Name = name + " (" + limit.ToString("0.0").ToDoubleString() + ")";
            Limit = limit;
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public double Limit { get; set; }
        public Color DefaultTextColor => SettingsService.IsNightMode ? Color.White : Constants.COLOR_SHARK;
        public Color DefaultBackgroundColor => SettingsService.IsNightMode ? Constants.COLOR_SHARK : Color.White;

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // The colours are assigned after the flag, and every set reassigns both colours,
                // even when the value has not changed.
                SetProperty(ref _isChecked, value);
                BackgroundColor = value ? Constants.COLOR_PRIMARY : DefaultBackgroundColor;
                TextColor = value ? Color.White : DefaultTextColor;
            }
        }

        public Color BackgroundColor
        {
            get
            {
                // Color.Empty marks an unset colour, so the first read caches the default for the
                // night mode at that moment; a later mode change leaves the cached colour as it is
                // until IsChecked is set.
                if (_backgroundColor == Color.Empty)
                    _backgroundColor = DefaultBackgroundColor;

                return _backgroundColor;
            }
            set => SetProperty(ref _backgroundColor, value);
        }

        public Color TextColor
        {
            get
            {
                if (_textColor == Color.Empty)
                    _textColor = DefaultTextColor;

                return _textColor;
            }
            set => SetProperty(ref _textColor, value);
        }
    }
}
