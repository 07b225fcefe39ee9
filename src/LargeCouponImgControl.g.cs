// Generated from LargeCouponImgControl.xaml by the Silverlight markup compile.
namespace CouponsMain
{
    public partial class LargeCouponImgControl : System.Windows.Controls.UserControl
    {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.Image ImgLarge;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/CouponsMain;component/LargeCouponImgControl.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.ImgLarge = ((System.Windows.Controls.Image)(this.FindName("ImgLarge")));
        }
    }
}
