/*
 * Thumbnail control for one saved coupon; MainPage fills its image and title and reads its check
 * box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace CouponsMain
{
    public partial class CouponControl : UserControl
    {
        public CouponControl()
        {
            InitializeComponent();
        }
    }
}
