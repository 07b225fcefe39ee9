// Stands in for the phone's Silverlight runtime (Microsoft.Phone): the frame and its navigation,
// the page, the panorama, the application service and the application bar.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : ContentControl
    {
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        // Creates the page that the XAML file at the URI names in x:Class and shows it.
        public bool Navigate(Uri source)
        {
            // Navigation here completes synchronously: the page is built and Navigated is raised
            // before Navigate returns, whereas Silverlight's frame navigates asynchronously and
            // raises Navigated later.
            try
            {
                var assembly = Application.Current.GetType().Assembly;
                var page = assembly.GetType(Xaml.Read(assembly, source).Attribute(Xaml.X + "Class").Value, true);
                Content = page.GetConstructor(Type.EmptyTypes).Invoke(BindingFlags.DoNotWrapExceptions, null, null, null);
                Navigated?.Invoke(this, new NavigationEventArgs());
                return true;
            }
            catch (Exception exception)
            {
                var args = new NavigationFailedEventArgs { Exception = exception };
                NavigationFailed?.Invoke(this, args);
                if (!args.Handled)
                    throw;
                return false;
            }
        }
    }

    public class PhoneApplicationPage : UserControl
    {
        public Shell.ApplicationBar ApplicationBar { get; set; }
    }

    public class PanoramaItem : ContentControl { }

    public class Panorama : ItemsControl
    {
        private int selectedIndex;

        public object SelectedItem => Items.Count > 0 ? Items[selectedIndex] : null;

        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        // A swipe: the next item (after the last, the first) comes into view, then the swipe ends.
        public void Swipe()
        {
            selectedIndex = (selectedIndex + 1) % Items.Count;
            ManipulationCompleted?.Invoke(this, new ManipulationCompletedEventArgs());
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        /// <summary>
        /// The phone runtime raises Launching and Closing on its own; here they are raised only
        /// when code calls these methods.
        /// </summary>
        public void RaiseLaunching() => Launching?.Invoke(this, new LaunchingEventArgs());
        public void RaiseClosing() => Closing?.Invoke(this, new ClosingEventArgs());
    }

    public class ApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public List<object> Buttons { get; } = new List<object>();
    }

    public class ApplicationBarIconButton
    {
        public string Text { get; set; }
        public event EventHandler Click;

        // A tap on the button.
        public void Tap() => Click?.Invoke(this, EventArgs.Empty);
    }
}
