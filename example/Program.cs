// The start: plays the phone's part. It starts the app as the phone does, on one UI thread, then
// runs the user's touches read from standard input, one command a line (see README.md).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using CouponsMain;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Phone
{
    public static class Program
    {
        /// <summary>
        /// Shared by Main, Launch and the tests, which call Program.Ui.Run, so everything that the
        /// app posts lands on one queue and runs on the thread that is inside Run.
        /// </summary>
        public static readonly UiThread Ui = new UiThread();

        /// <summary>
        /// Each input line runs in its own Run, and the next line is read only after that Run has
        /// drained every post and pending operation, so a download started by one command has
        /// finished before the next command is read.
        /// </summary>
        public static void Main()
        {
            var app = Launch();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                Ui.Run(() => Command(app, line.Trim()));
            Ui.Run(() => PhoneApplicationService.Current.RaiseClosing());
        }

        // What the phone does when the app is started: App, Launching, then the first page.
        public static App Launch()
        {
            App app = null;
            // All three steps run inside Run, so the UiThread is the SynchronizationContext while
            // App's constructor, Launching and the first page run, and Launch returns only once
            // whatever they started has completed.
            Ui.Run(() =>
            {
                app = new App();
                PhoneApplicationService.Current.RaiseLaunching();
                app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            });
            return app;
        }

        public static void Command(App app, string line)
        {
            // The page is whatever the frame shows now, so commands act on the page that the last
            // navigation created.
            var page = (PhoneApplicationPage)app.RootFrame.Content;
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A missing argument becomes "", so FindName gives null, no "tap" or "tick" case
            // matches, and the command falls to default.
            var argument = words.ElementAtOrDefault(1) ?? "";
            var rows = ((ItemsControl)page.FindName("MCScrollViewerList")).Items;
            switch (words.FirstOrDefault())
            {
                case "show":
                    Show(app.RootVisual, "");
                    if (page.ApplicationBar.IsVisible)
                        Console.WriteLine("ApplicationBar: " + string.Join(" ", page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>().Select(b => b.Text)));
                    break;
                // "tap" tries a control first, then an application-bar button, and a name that is
                // neither falls to default. The bar button is found by name because Xaml.Fill
                // records every x:Name target in the root's names, whatever its type.
                case "tap" when page.FindName(argument) is ButtonBase button:
                    button.Tap();
                    break;
                case "tap" when page.FindName(argument) is ApplicationBarIconButton barButton:
                    barButton.Tap();
                    break;
                // Rows are numbered from 1. With one row, "tick 2" fails row <= rows.Count and
                // prints the default message.
                case "tick" when int.TryParse(argument, out var row) && row >= 1 && row <= rows.Count:
                    ((ButtonBase)((FrameworkElement)rows[row - 1]).FindName("checkBoxCoupon")).Tap();
                    break;
                case "swipe":
                    ((Panorama)page.FindName("myPanorama")).Swipe();
                    break;
                default:
                    Console.WriteLine("There is no such command, element or row: " + line);
                    break;
            }
        }

        /// <summary>
        /// Prints the tree depth first, two spaces deeper per level. A line holds the type, the
        /// Name if set, a detail and "(collapsed)", for example TextBlock couponTitle "c".
        /// </summary>
        private static void Show(object element, string indent)
        {
            var text = indent + element.GetType().Name + (element is FrameworkElement { Name: not null } named ? " " + named.Name : "");
            // Order matters: CheckBox must come before ContentControl, which it derives from, so a
            // checkbox shows [x] or [ ] rather than its content.
            text += element switch
            {
                TextBlock block => $" \"{block.Text}\"",
                CheckBox box => box.IsChecked == true ? " [x]" : " [ ]",
                ContentControl { Content: string content } => $" \"{content}\"",
                Image { Source: not null } image => $" ({image.Source.Bytes.Length} bytes)",
                Panorama panorama => " selected: " + ((FrameworkElement)panorama.SelectedItem)?.Name,
                _ => ""
            };
            Console.WriteLine(text + (element is UIElement { Visibility: Visibility.Collapsed } ? " (collapsed)" : ""));
            // A ContentControl whose Content is a string has no child here; its text was already
            // printed on its own line.
            var children = element switch
            {
                Panel panel => panel.Children.Cast<object>(),
                ItemsControl items => items.Items,
                ContentControl { Content: UIElement content } => new[] { content },
                _ => Enumerable.Empty<object>()
            };
            foreach (var child in children)
                Show(child, indent + "  ");
        }
    }

    // The phone's UI thread: what is posted to it (WebClient's completions among them) runs one at
    // a time on the thread that calls Run.
    public sealed class UiThread : SynchronizationContext
    {
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        /// <summary>
        /// Counts operations reported by OperationStarted but not yet by OperationCompleted; Run
        /// keeps waiting while it is above zero.
        /// </summary>
        private int pending;

        /// <summary>
        /// May be called from any thread; BlockingCollection makes the add safe to race with Run's
        /// TryTake.
        /// </summary>
        public override void Post(SendOrPostCallback callback, object state) => queue.Add(() => callback(state));
        public override void OperationStarted() => Interlocked.Increment(ref pending);
        public override void OperationCompleted() => Interlocked.Decrement(ref pending);

        // Runs the action, then all that it posts, until nothing is queued and no operation is awaited.
        public void Run(Action action)
        {
            // Set on the calling thread, so code that captures the current context during the
            // action posts back to this queue.
            SetSynchronizationContext(this);
            queue.Add(action);
            // With operations pending, waits up to 100 ms for a post; otherwise it takes without
            // waiting. A timeout while an operation is still pending keeps looping with next null,
            // hence ?.Invoke. For example, one download gives pending 1: each 100 ms wait repeats
            // until its completion is posted and the count returns to 0, and then an empty queue
            // ends Run.
            while (queue.TryTake(out var next, Volatile.Read(ref pending) > 0 ? 100 : 0) || Volatile.Read(ref pending) > 0)
            {
                try
                {
                    next?.Invoke();
                }
                catch (Exception exception)
                {
                    // The exception goes to Application.UnhandledException; it is rethrown unless
                    // a handler set Handled, or when no Application exists.
                    if (Application.Current?.RaiseUnhandledException(exception) != true)
                        throw;
                }
            }
        }
    }
}
