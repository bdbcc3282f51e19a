/*
 * Radio button that carries two image sources, a caption and a highlight flag as dependency
 * properties, so a style, template or binding can set and read them. The class holds no logic of
 * its own and only stores and reads each value through GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalriRen.CustomControls
{
    
    public class ImageRadio : RadioButton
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
        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public bool HighlightSelection
        {
            get { return (bool)GetValue(HighlightSelectionProperty); }
            set { SetValue(HighlightSelectionProperty, value); }
        }



        public static readonly DependencyProperty OnIconProperty =
			DependencyProperty.Register("OnIcon", typeof(ImageSource), typeof(ImageRadio),
			new PropertyMetadata(null));

		public static readonly DependencyProperty OffIconProperty =
			DependencyProperty.Register("OffIcon", typeof(ImageSource), typeof(ImageRadio),
			new PropertyMetadata(null));

        /// <summary>
        /// Caption defaults to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty CaptionProperty =
            DependencyProperty.Register("Caption", typeof(string), typeof(ImageRadio),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// An ImageRadio that never sets this flag reads true.
        /// </summary>
        public static readonly DependencyProperty HighlightSelectionProperty =
            DependencyProperty.Register("HighlightSelection", typeof(bool), typeof(ImageRadio),
            new PropertyMetadata(true));
    }

    
}
