// Generated from MainPage.xaml by the Silverlight markup compile.
namespace CouponsMain
{
    public partial class MainPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal Microsoft.Phone.Controls.Panorama myPanorama;
        internal Microsoft.Phone.Controls.PanoramaItem PanoItem1;
        internal System.Windows.Controls.ScrollViewer MCScrollViewer;
        internal System.Windows.Controls.ListBox MCScrollViewerList;
        internal Microsoft.Phone.Controls.PanoramaItem PanoItem3;
        internal System.Windows.Controls.ScrollViewer MySelectionScrollViewer;
        internal System.Windows.Controls.ListBox MySelectionListBox;
        internal System.Windows.Controls.Button btnMore;
        internal System.Windows.Controls.ProgressBar progressBarUpdate;
        internal Microsoft.Phone.Shell.ApplicationBarIconButton appBarUpdate;
        internal Microsoft.Phone.Shell.ApplicationBarIconButton appBarClose;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/CouponsMain;component/MainPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.myPanorama = ((Microsoft.Phone.Controls.Panorama)(this.FindName("myPanorama")));
            this.PanoItem1 = ((Microsoft.Phone.Controls.PanoramaItem)(this.FindName("PanoItem1")));
            this.MCScrollViewer = ((System.Windows.Controls.ScrollViewer)(this.FindName("MCScrollViewer")));
            this.MCScrollViewerList = ((System.Windows.Controls.ListBox)(this.FindName("MCScrollViewerList")));
            this.PanoItem3 = ((Microsoft.Phone.Controls.PanoramaItem)(this.FindName("PanoItem3")));
            this.MySelectionScrollViewer = ((System.Windows.Controls.ScrollViewer)(this.FindName("MySelectionScrollViewer")));
            this.MySelectionListBox = ((System.Windows.Controls.ListBox)(this.FindName("MySelectionListBox")));
            this.btnMore = ((System.Windows.Controls.Button)(this.FindName("btnMore")));
            this.progressBarUpdate = ((System.Windows.Controls.ProgressBar)(this.FindName("progressBarUpdate")));
            this.appBarUpdate = ((Microsoft.Phone.Shell.ApplicationBarIconButton)(this.FindName("appBarUpdate")));
            this.appBarClose = ((Microsoft.Phone.Shell.ApplicationBarIconButton)(this.FindName("appBarClose")));
        }
    }
}
