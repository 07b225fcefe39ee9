// Generated from App.xaml by the Silverlight markup compile.
namespace CouponsMain
{
    public partial class App : System.Windows.Application
    {
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/CouponsMain;component/App.xaml", System.UriKind.Relative));
        }
    }
}
