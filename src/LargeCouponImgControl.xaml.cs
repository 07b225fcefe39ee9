/*
 * Large view of one chosen coupon; MainPage sets the ImgLarge source from a saved image file.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace CouponsMain
{
    public partial class LargeCouponImgControl : UserControl
    {
        public LargeCouponImgControl()
        {
            InitializeComponent();
        }
    }
}
