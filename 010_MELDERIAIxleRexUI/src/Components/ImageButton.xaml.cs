/*
 * Extends Button with three dependency properties, two image sources and an image margin, that its
 * markup and callers can bind or style; the CLR properties only wrap GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MELDERIA.IxleRex.UI.Components
{

    /// <summary>
    /// Interaction logic for ImageButton.xaml
    /// </summary>
    public partial class ImageButton : Button
    {
        //============ CONSTRUCTORS ============
        public ImageButton()
        {
            // Loads the button's own markup, which is what makes use of these properties.
            this.InitializeComponent();   
        }

        //============ DEPENDENCY PROPERTIES ============
        public static readonly DependencyProperty ImageStandardProperty =
            DependencyProperty.Register("ImageStandard", typeof(ImageSource), typeof(ImageButton), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Defaults to null, like ImageStandard, so no image is set until a caller assigns one.
        /// </summary>
        public static readonly DependencyProperty ImageHoverProperty =
            DependencyProperty.Register("ImageHover", typeof(ImageSource), typeof(ImageButton), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Defaults to a zero thickness on every side, so the image has no extra spacing unless it
        /// is set.
        /// </summary>
        public static readonly DependencyProperty ImageMarginProperty =
            DependencyProperty.Register("ImageMargin", typeof(Thickness), typeof(ImageButton), new FrameworkPropertyMetadata(new Thickness(0)));

        //============ PROPERTIES ============
        public ImageSource ImageStandard
        {
            get { return (ImageSource)GetValue(ImageStandardProperty); }
            set { SetValue(ImageStandardProperty, value); }
        }

        public ImageSource ImageHover
        {
            get { return (ImageSource)GetValue(ImageHoverProperty); }
            set { SetValue(ImageHoverProperty, value); }
        }

        public Thickness ImageMargin
        {
            get { return (Thickness)GetValue(ImageMarginProperty); }
            set { SetValue(ImageMarginProperty, value); }
        }
    }
}
