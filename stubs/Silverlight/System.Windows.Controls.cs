// Stands in for the phone's Silverlight runtime (System.Windows.Controls): controls that keep
// their state, and a public method for each touch that raises the control's event.
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement { }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class UserControl : ContentControl { }

    public class ScrollViewer : ContentControl { }

    public class ProgressBar : Control { }

    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Grid : Panel { }

    public class ItemsControl : Control
    {
        public List<object> Items { get; } = new List<object>();
    }

    public class ListBox : ItemsControl { }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Image : FrameworkElement
    {
        public BitmapImage Source { get; set; }
    }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        // A tap on the control.
        public virtual void Tap() => Click?.Invoke(this, new RoutedEventArgs());
    }

    public class Button : ButtonBase { }

    public class CheckBox : ButtonBase
    {
        public bool? IsChecked { get; set; } = false;

        public override void Tap()
        {
            IsChecked = IsChecked != true;
            base.Tap();
        }
    }
}
