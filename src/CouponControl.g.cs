// Generated from CouponControl.xaml by the Silverlight markup compile.
namespace CouponsMain
{
    public partial class CouponControl : System.Windows.Controls.UserControl
    {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.Image couponImage;
        internal System.Windows.Controls.TextBlock couponTitle;
        internal System.Windows.Controls.CheckBox checkBoxCoupon;
        internal System.Windows.Controls.ProgressBar progressBar1;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/CouponsMain;component/CouponControl.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.couponImage = ((System.Windows.Controls.Image)(this.FindName("couponImage")));
            this.couponTitle = ((System.Windows.Controls.TextBlock)(this.FindName("couponTitle")));
            this.checkBoxCoupon = ((System.Windows.Controls.CheckBox)(this.FindName("checkBoxCoupon")));
            this.progressBar1 = ((System.Windows.Controls.ProgressBar)(this.FindName("progressBar1")));
        }
    }
}
