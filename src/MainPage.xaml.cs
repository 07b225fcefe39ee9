/*
 * Downloads coupon images listed on one web page, saves them in isolated storage, and shows them
 * as thumbnails with a view of the checked ones. UpdateMCCoupons resets the counters and fetches
 * the list page, and its handler pulls image paths out of the HTML and starts one download per
 * path. Each finished download is written under a lock to a file named with a fixed prefix plus
 * the running count. RefreshUpdateProgress closes the update once the saved count meets the
 * awaited count, then trims leftover files and rebuilds the thumbnails. While an update runs, the
 * visible progress bar blocks a second one.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Phone.Controls;

namespace CouponsMain
{
    public partial class MainPage : PhoneApplicationPage
    {
        public class CouponData
        {
            public string Title;
            public string Name;
            public string ImgPath;
            public string LocalImagePath;

        }
        public List<CouponData> _MCCoupones = new List<CouponData>();
        /// <summary>
        /// Holds the image paths found by GetImagePath; its Count sets how many downloads an update
        /// waits for.
        /// </summary>
        public List<string> _MCCouponeImgPathList = new List<string>();
        private string _DefaultMCRoot = "http://www.mcdonalds.com.cn";
#region URL
        private string _MCCounponListURL = @"http://www.mcdonalds.com.cn/mclub/coupon_print2.aspx";
#endregion
        private IsolatedStorageFile couponIStorage;
        private string _FinishedFileName = "";
        /// <summary>
        /// Counts images saved in the current update and is also the suffix of the next file name,
        /// so files are numbered 0, 1, 2 in the order downloads finish, not in list order.
        /// </summary>
        private int _FinishedCouponCount = 0;
        /// <summary>
        /// Downloads still awaited: set from the match count and lowered by one for each failed
        /// download.
        /// </summary>
        private int _UpdateCouponCount = 0;
        /// <summary>
        /// Serializes the download handlers so each file name suffix and the count increment stay
        /// paired.
        /// </summary>
        private static object locker = new object();
        private WebClient _webClient;
        private List<string> _MySelectionFiles = new List<string>();
        public MainPage()
        {
            InitializeComponent();
            MyInit();
        }
        /// <summary>
        /// Loads the saved coupons; when the store has no files, the list stays empty and a
        /// download starts right away.
        /// </summary>
        public void MyInit()
        {
            couponIStorage = IsolatedStorageFile.GetUserStoreForApplication();
            RefreshImageList();
            if (MCScrollViewerList.Items.Count == 0)
            {
                MessageBox.Show("这可能是您第一次使用MC优惠券，手机里没有已保存的优惠券，我们即将为您下载^_^");
                UpdateMCCoupons();
            }
        }

        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            UpdateMCCoupons();
        }

        private void appBarClose_Click(object sender, EventArgs e)
        {
            ApplicationBar.IsVisible = false;
            btnMore.Visibility = Visibility.Visible;

        }

        private void appBarUpdate_Click(object sender, EventArgs e)
        {
            UpdateMCCoupons();
        }

        private void PanoramaItem_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void PanoramaItem_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// Each time a swipe ends on the third item, the selection view is rebuilt from the current
        /// check boxes.
        /// </summary>
        private void Panorama_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            if (myPanorama.SelectedItem == PanoItem3)
            {
                btnMore.Visibility = Visibility.Collapsed;
                ShowMySelection();
            }
            else btnMore.Visibility = Visibility.Visible;
        }
        public void UpdateMCCoupons()
        {
            // A visible progress bar means an update is running, and returning here keeps its
            // counters from being reset while downloads are pending.
            if (progressBarUpdate.Visibility == Visibility.Visible) return;
            btnMore.Content = "请稍等...";
            _FinishedCouponCount=0;
            _UpdateCouponCount = 0;
            _MCCouponeImgPathList.Clear();
            // Cleared so that the RefreshImageList call at the end of the update does not add a
            // second copy of each thumbnail.
            MCScrollViewerList.Items.Clear();
            
            progressBarUpdate.Visibility = Visibility.Visible;
            _webClient = new WebClient();
            _webClient.OpenReadCompleted+=new OpenReadCompletedEventHandler(_webClient_OpenReadCompleted);
            _webClient.OpenReadAsync(new Uri(_MCCounponListURL));
        }
        /// <summary>
        /// On error nothing is parsed and both counts are still zero, so RefreshUpdateProgress ends
        /// the update at once and reloads the files already saved.
        /// </summary>
        private void _webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show("可能是由于网络原因导致获取优惠券列表的时候出现错误，请重试一下^_^");
            }
            else
            {
                StreamReader Sr = new StreamReader(e.Result);
                string responseString = Sr.ReadToEnd();
                Sr.Close();
                // GetImagePath must set the awaited count before downloads start; when paths were
                // found, the counts differ at the call below, so the update stays open until the
                // downloads report.
                GetImagePath(responseString);
                PrepareCouponData();
            }
            RefreshUpdateProgress();
        }

        private void GetImagePath(string htmlContent)
        {
            // This match is greedy and stops at quotes and tag marks. Each match runs from a '/' to
            // the last "jpg" inside one attribute value, e.g. src="/img/c1.jpg" gives /img/c1.jpg.
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"/[^""'<>]+jpg");
            System.Text.RegularExpressions.MatchCollection matches = r.Matches(htmlContent);
            foreach (System.Text.RegularExpressions.Match m in matches)
            {
                string path = m.Value;
                _MCCouponeImgPathList.Add(System.IO.Path.Combine(_DefaultMCRoot,path));
            }
            // This is the number of downloads to wait for. With zero matches no download starts,
            // and the update ends as soon as the list page is read.
            _UpdateCouponCount = _MCCouponeImgPathList.Count;
        }
        private void PrepareCouponData()
        {
            // One WebClient per path, all started together, so their handlers can run in any
            // order.
            foreach (string path in _MCCouponeImgPathList)
            { 
                var client=new WebClient();
                client.OpenReadCompleted+=new OpenReadCompletedEventHandler(couponImgWebClient_OpenReadCompleted);
                // The site root and the stored list entry are joined by plain concatenation.
                string url=string.Format("{0}{1}",_DefaultMCRoot,path);
                client.OpenReadAsync(new Uri(url));
            }
        }

        private void couponImgWebClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            lock (locker)
            {
                try
                {
                        // Reading Result throws when the download failed, which sends that image
                        // to the catch block.
                        Stream image = e.Result;
                        // FileMode.Create overwrites a same-named file from an earlier update; for
                        // example, the third image to finish goes into the prefix plus "2".
                        IsolatedStorageFileStream FStream = couponIStorage.OpenFile("优惠券"+_FinishedCouponCount.ToString(), System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
                        image.CopyTo(FStream);
                        FStream.Close();
                        FStream.Dispose();
                        // Raised only after the file is written, so a failed download does not use
                        // up a number.
                        _FinishedCouponCount++;
                }
                catch
                {
                    // Lowering the awaited count lets the update still end: with 5 paths and one
                    // failure, 4 are awaited and the saved count reaches 4.
                    _UpdateCouponCount--;
                    MessageBox.Show("可能是因为网络原因，导致部分或全部优惠券没有成功下载。请再试一下^_^");
                }
                RefreshUpdateProgress();
            }
        }
        private void RefreshUpdateProgress()
        { 
            // The update ends once each awaited download is saved or has failed.
            if (_UpdateCouponCount == _FinishedCouponCount)
            {
                // Files past this update's are left from a longer list before.
                for (int i = _FinishedCouponCount; i > 0 && couponIStorage.FileExists("优惠券" + i); i++)
                    couponIStorage.DeleteFile("优惠券" + i);
                progressBarUpdate.Visibility = Visibility.Collapsed;
                RefreshImageList();
                btnMore.Content = "更新";
            }
        }
        /// <summary>
        /// Adds one thumbnail per file in the store without clearing the list first; callers rely
        /// on the list being empty, either at construction or after the clear in UpdateMCCoupons.
        /// </summary>
        private void RefreshImageList()
        {
            couponIStorage = IsolatedStorageFile.GetUserStoreForApplication();
            string[] fileNames = couponIStorage.GetFileNames();
            foreach(string name in fileNames)
            {  
                   CouponControl control=new CouponControl();
                   BitmapImage bi = new BitmapImage();
                   using (Stream stream = couponIStorage.OpenFile(name, FileMode.Open))
                   {
                       bi.SetSource(stream);
                       control.couponImage.Source = bi;
                       // The title holds the storage file name, and ShowMySelection reopens the
                       // large image by this text.
                       control.couponTitle.Text = name;
                       MCScrollViewerList.Items.Add(control);
                   }
            }
        }
        /// <summary>
        /// Builds the selection from the check boxes on the thumbnails, then loads each chosen file
        /// into a large image control.
        /// </summary>
        private void ShowMySelection()
        {
            _MySelectionFiles.Clear();
            MySelectionListBox.Items.Clear();
            foreach (CouponControl item in MCScrollViewerList.Items)
            {
                if ((bool)item.checkBoxCoupon.IsChecked)
                    _MySelectionFiles.Add(item.couponTitle.Text);
            }
            couponIStorage = IsolatedStorageFile.GetUserStoreForApplication();
           
            foreach (string fileName in _MySelectionFiles)
            {
                LargeCouponImgControl control = new LargeCouponImgControl();
                BitmapImage bi = new BitmapImage();
                // The file is opened by the name taken from the thumbnail title.
                using (Stream stream = couponIStorage.OpenFile(fileName, FileMode.Open))
                {
                    bi.SetSource(stream);
                    control.ImgLarge.Source = bi;
                    MySelectionListBox.Items.Add(control);
                }
            }
        }
    }
}
