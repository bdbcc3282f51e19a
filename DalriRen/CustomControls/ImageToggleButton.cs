/*
 * Toggle button with two image-source dependency properties, OnIcon and OffIcon, for styles or
 * templates to bind to. Both default to null, and the class adds no behavior beyond ToggleButton's
 * own checked state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DalriRen.CustomControls
{
    public class ImageToggleButton : ToggleButton
    {

        public ImageSource OnIcon
        {
            get { return (ImageSource)GetValue(OnIconProperty); }
            set { SetValue(OnIconProperty, value); }
        }

        public ImageSource OffIcon
        {
            get { return (ImageSource)GetValue(OffIconProperty); }
            set { SetValue(OffIconProperty, value); }
        }



        /// <summary>
        /// These are registered against ImageToggleButton, so they are separate from the same-named
        /// properties on ImageRadio.
        /// </summary>
        public static readonly DependencyProperty OnIconProperty =
            DependencyProperty.Register("OnIcon", typeof(ImageSource), typeof(ImageToggleButton),
            new PropertyMetadata(null));

        public static readonly DependencyProperty OffIconProperty =
            DependencyProperty.Register("OffIcon", typeof(ImageSource), typeof(ImageToggleButton),
            new PropertyMetadata(null));
    }
}
