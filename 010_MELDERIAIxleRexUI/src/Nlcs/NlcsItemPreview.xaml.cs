/*
 * Preview control carrying a toggle button's image and tooltip. The tooltip is a registered
 * dependency property, so it can be bound and styled from XAML, while the image is a plain
 * property with no change notification.
 */
using System.Windows;
using System.Windows.Media;
using MELDERIA.IxleRex.UI.BaseComponents;
using Visibility = System.Windows.Visibility;

namespace MELDERIA.IxleRex.UI.Nlcs
{
    public partial class NlcsItemPreview
    {
        public static readonly DependencyProperty ToggleButtonTooltipProperty =
            DependencyProperty.Register("ToggleButtonTooltip", typeof(string), typeof(NlcsItemPreview),
                new FrameworkPropertyMetadata(""));

        public NlcsItemPreview()
        {
        }

        public ImageSource ToggleButtonImage { get; set; }

        public string ToggleButtonTooltip
        {
            get => (string)GetValue(ToggleButtonTooltipProperty);
            set => SetValue(ToggleButtonTooltipProperty, value);
        }

        protected override void InitializeControl() => InitializeComponent();
    }
}
