using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using CouponsMain;
using CouponSite;
using Microsoft.Phone.Controls;
using Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The app's jobs, run as the start (example/) runs them, against the coupon site stand-in.
public sealed class AppTests : IDisposable
{
    /// <summary>
    /// Messages looked for in the captured console output, where the stub's MessageBox.Show writes.
    /// </summary>
    private const string FirstUse = "这可能是您第一次使用MC优惠券", ListFailed = "获取优惠券列表的时候出现错误", DownloadFailed = "部分或全部优惠券没有成功下载";
    private readonly StringWriter output = new StringWriter();
    /// <summary>
    /// The one user store is shared by every test, which is why the constructor deletes its files
    /// first.
    /// </summary>
    private readonly IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
    private readonly string siteFolder = Directory.CreateTempSubdirectory().FullName;
    private TcpListener site;

    public AppTests()
    {
        Console.SetOut(output);
        foreach (var name in store.GetFileNames())
            store.DeleteFile(name);
    }

    public void Dispose()
    {
        site?.Stop();
        Directory.Delete(siteFolder, true);
    }

    /// <summary>
    /// Writes each name as a .jpg whose bytes are "coupon " plus the name, and starts Site once per
    /// test on a free port. It returns every file in the folder, including files from earlier
    /// calls: the bytes that the app should end up storing. With no names the list page is empty.
    /// </summary>
    private byte[][] SiteServes(params string[] names)
    {
        foreach (var name in names)
            File.WriteAllText(Path.Combine(siteFolder, name + ".jpg"), "coupon " + name);
        site ??= Site.Start(siteFolder, 0);
        WebRequest.DefaultWebProxy = new WebProxy("http://" + site.LocalEndpoint);
        return Directory.GetFiles(siteFolder).Select(File.ReadAllBytes).ToArray();
    }

    // A site of the test's own: each request gets this page; the URLs asked are kept.
    private List<string> SiteAnswers(string page)
    {
        // The response has no Content-Length and the connection closes after the write, so the
        // body ends at the close. Each request's target, an absolute URL because it arrives
        // through the proxy, is recorded.
        var asked = new List<string>();
        site = new TcpListener(IPAddress.Loopback, 0);
        site.Start();
        WebRequest.DefaultWebProxy = new WebProxy("http://" + site.LocalEndpoint);
        Task.Run(() =>
        {
            while (true)
            {
                using var client = site.AcceptTcpClient();
                var reader = new StreamReader(client.GetStream());
                asked.Add(reader.ReadLine().Split(' ')[1]);
                while (reader.ReadLine() != "") { }
                client.GetStream().Write(System.Text.Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\n\r\n" + page));
            }
        });
        return asked;
    }

    /// <summary>
    /// Compares sets of files regardless of order, since store file names and site names differ.
    /// </summary>
    private static IEnumerable<string> Sorted(IEnumerable<byte[]> files) => files.Select(Convert.ToBase64String).Order();

    private static MainPage Page(App app) => (MainPage)app.RootFrame.Content;

    private void Save(string name, byte[] bytes)
    {
        using var file = store.CreateFile(name);
        file.Write(bytes);
    }

    private static void Do(App app, params string[] commands)
    {
        foreach (var command in commands)
            Program.Ui.Run(() => Program.Command(app, command));
    }

    private byte[][] Saved() => store.GetFileNames().Select(name =>
    {
        using var file = store.OpenFile(name, FileMode.Open);
        return new BinaryReader(file).ReadBytes((int)file.Length);
    }).ToArray();

    [Fact]
    public void NavigatingToMainPageListsTheSavedCoupons()
    {
        var files = new Dictionary<string, byte[]> { ["a"] = [1, 2, 3], ["b"] = [4, 5] };
        foreach (var (name, bytes) in files)
            Save(name, bytes);

        // Built and navigated directly, with no Launch or Ui. The rows must hold each saved file's
        // name and bytes, and nothing must be printed.
        var app = new App();
        app.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));

        Assert.Same(app.RootFrame, app.RootVisual);
        var rows = Assert.IsType<MainPage>(app.RootFrame.Content).MCScrollViewerList.Items.Cast<CouponControl>();
        Assert.Equal(files, rows.ToDictionary(row => row.couponTitle.Text, row => row.couponImage.Source.Bytes));
        Assert.Equal("", output.ToString());
    }

    [Fact]
    public void TheStartShowsThePageAndSaysWhatIsNotThere()
    {
        Save("c", [7, 7]);
        // With one saved row, "tick 2" fails the range check and "tap nosuch" finds no element;
        // both print the default message.
        Console.SetIn(new StringReader("show\ntap nosuch\ntick 2\nquit\n"));

        Program.Main();

        var shown = output.ToString();
        Assert.Contains("Panorama myPanorama selected: PanoItem1", shown);
        Assert.Contains("PanoItem3", shown);
        Assert.Contains("TextBlock couponTitle \"c\"", shown);
        Assert.Contains("Image couponImage (2 bytes)", shown);
        Assert.Contains("CheckBox checkBoxCoupon [ ]", shown);
        Assert.Contains("Button btnMore \"更新\"", shown);
        Assert.Contains("ApplicationBar: 更新 关闭", shown);
        Assert.Contains("no such command, element or row: tap nosuch", shown);
        Assert.Contains("no such command, element or row: tick 2", shown);
    }

    [Fact]
    public void FirstUseDownloadsEveryCouponTheSiteLists()
    {
        var served = SiteServes("one", "two", "three");

        // Launch returns only after Run has drained, so the downloads have finished by the time
        // the asserts run.
        var page = Page(Program.Launch());

        Assert.Contains(FirstUse, output.ToString());
        Assert.Equal(["优惠券0", "优惠券1", "优惠券2"], store.GetFileNames().Order());
        Assert.Equal(Sorted(served), Sorted(Saved()));
        Assert.Equal(3, page.MCScrollViewerList.Items.Count);
        Assert.Equal(Visibility.Collapsed, page.progressBarUpdate.Visibility);
        Assert.Equal("更新", page.btnMore.Content);
    }

    [Fact]
    public void EachImageOfTheListPageIsAskedFor()
    {
        // The image's src is relative; the last request must be the absolute URL on the site's
        // host.
        var asked = SiteAnswers("<a href=\"/mclub/\"><img src=\"/mclub/images/a.jpg\" /></a>");
        Program.Launch();
        Assert.Equal("http://www.mcdonalds.com.cn/mclub/images/a.jpg", asked.Last());
    }

    [Theory]
    [InlineData("tap btnMore")]
    [InlineData("tap appBarUpdate")]
    public void UpdateListsEachSavedCouponOnce(string tap)
    {
        // Three stale files of 50 zero bytes. After the update the titles run 0 to 2 and the store
        // equals what is served, so 优惠券3 is gone and 0 and 1 hold new bytes.
        Save("优惠券0", new byte[50]);
        Save("优惠券1", new byte[50]);
        Save("优惠券3", new byte[50]);
        var served = SiteServes("one", "two", "three");
        var app = Program.Launch();

        Do(app, tap);

        var titles = Page(app).MCScrollViewerList.Items.Cast<CouponControl>().Select(row => row.couponTitle.Text);
        Assert.Equal(["优惠券0", "优惠券1", "优惠券2"], titles.Order());
        Assert.Equal(Sorted(served), Sorted(Saved()));
        Assert.Equal("更新", Page(app).btnMore.Content);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void UpdateThatFindsNoCouponsEndsAndKeepsTheSavedOnes(bool siteDown)
    {
        Save("a", [1]);
        SiteServes();
        var app = Program.Launch();
        // Stopped after launch, so only the update's request fails; either way the one saved row
        // stays.
        if (siteDown)
            site.Stop();
        Do(app, "tap btnMore");
        Assert.Equal(siteDown, output.ToString().Contains(ListFailed));
        Assert.Single(Page(app).MCScrollViewerList.Items);
        Assert.Equal("更新", Page(app).btnMore.Content);
    }

    [Fact]
    public void AFailedDownloadIsToldAndTheUpdateEnds()
    {
        // SiteServes reads the folder before the link exists, so served holds only "one". The site
        // lists gone.jpg, but reading it throws in Serve and the connection closes with no
        // response.
        var served = SiteServes("one");
        // Listed, but can't be sent.
        File.CreateSymbolicLink(Path.Combine(siteFolder, "gone.jpg"), "nowhere");

        var page = Page(Program.Launch());

        Assert.Contains(DownloadFailed, output.ToString());
        Assert.Equal(served, Saved());
        Assert.Single(page.MCScrollViewerList.Items);
        Assert.Equal("更新", page.btnMore.Content);
    }

    [Fact]
    public void ClosingTheApplicationBarShowsBtnMore()
    {
        Save("a", [1]);
        var app = Program.Launch();
        Do(app, "swipe", "tap appBarClose");
        Assert.False(Page(app).ApplicationBar.IsVisible);
        Assert.Equal(Visibility.Visible, Page(app).btnMore.Visibility);
    }

    [Fact]
    public void TickedCouponsShowEnlargedOnTheSelectionPanel()
    {
        Save("a", [1]);
        Save("b", [2, 2]);
        Save("c", [3, 3, 3]);
        var app = Program.Launch();
        var page = Page(app);
        var rows = page.MCScrollViewerList.Items.Cast<CouponControl>().ToList();
        var ticked = new[] { rows[0].couponImage.Source.Bytes, rows[2].couponImage.Source.Bytes };

        // Ticking 2 twice leaves rows 1 and 3 ticked, in that order. The first swipe brings the
        // selection panel into view and hides btnMore.
        Do(app, "tick 1", "tick 2", "tick 3", "tick 2", "swipe");
        Assert.Equal(ticked, page.MySelectionListBox.Items.Cast<LargeCouponImgControl>().Select(large => large.ImgLarge.Source.Bytes));
        Assert.Equal(Visibility.Collapsed, page.btnMore.Visibility);

        Do(app, "swipe");
        Assert.Equal(Visibility.Visible, page.btnMore.Visibility);
        // Coming back to the selection panel must not add its enlarged images again.
        Do(app, "swipe");
        Assert.Equal(2, page.MySelectionListBox.Items.Count);
    }
}
