/*
 * Extends an image view with a string property that binds two-way by default; its setter skips a
 * value equal to the current one and otherwise stores it and raises a change notification.
 */
using System;
using Microsoft.Maui.Controls;

namespace PublicHousingApp.Controls.Controls
{
    public class AnimatedGif : Image
    {
        public static readonly BindableProperty UriSourceProperty =
          BindableProperty.Create("UriSource", typeof(string), typeof(AnimatedGif), "", BindingMode.TwoWay);


        public string UriSource
        {
            get { return (string)GetValue(UriSourceProperty); }
            set
            {
                // The comparison is ordinal, so a value differing only in letter case still counts
                // as a change.
                if (String.Equals(UriSource, value, StringComparison.Ordinal))
                {
                    return;
                }
                SetValue(UriSourceProperty, value);
                OnPropertyChanged("UriSource");
            }
        }
    }
}
