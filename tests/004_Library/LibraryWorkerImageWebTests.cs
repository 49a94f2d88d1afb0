/*
 * Tests library helpers through the values they return. The helpers covered are an edit-distance
 * limit, progress and message events, and paged workers that split an index range and record
 * finished pages in a key store. The later tests cover a bitmap built from XML, EPS colour output,
 * and URI and data-URI builders. The only state shared between blocks is the thread culture, which
 * the image test changes and then restores.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using SELTARIX.Library;
using SELTARIX.Library.Classes;
using Xunit;

namespace Prideren.Tests.Library
{
    public class LibraryWorkerImageWebTests
    {
        [Fact]
        public void L8_L14_L15_Workers_and_progress()
        {
            // The third argument limits the result: the full distance from an empty string to a
            // seven-letter word is 7, but 2 comes back.
            Assert.Equal(2, LevenshteinDistance.Execute("", "sitting", 2));

            var progress = new CombinedProgress();
            int changes = 0;
            progress.Changed += (s, e) => changes++;
            progress.BeginProgress("laden");
            progress.EndProgress();
            // One begin and end pair raises Changed exactly once, not once per call.
            Assert.Equal(1, changes);

            var center = new MessagingCenter();
            var got = new List<string>();
            // This is sent before anyone subscribes, and the expected list shows it is kept and
            // handed to each subscriber as it subscribes, before the later message reaches both in
            // subscription order.
            center.Delegate<LibraryWorkerImageWebTests>("saved", "Eva");
            center.Subscribe<LibraryWorkerImageWebTests, string>("saved", s => got.Add("1:" + s));
            center.Subscribe<LibraryWorkerImageWebTests, string>("saved", s => got.Add("2:" + s));
            center.Delegate<LibraryWorkerImageWebTests>("saved", "Udo");
            Assert.Equal(new[] { "1:Eva", "2:Eva", "1:Udo", "2:Udo" }, got);

            // the last of 3 pages takes the remainder: items 66 to 99
            var items = new System.Collections.Concurrent.ConcurrentBag<int>();
            // 100 items over 3 pages of 33 start at 0, 33 and 66. With these arguments only the
            // last page reaches the callback, adding indexes 66 up to EndIndex 100 exclusive,
            // which is 34 items.
            Assert.True(new MultiThreadedWorker(2, 500, 3, 2).Execute(info => { for (int i = info.StartIndex; i < info.EndIndex; i++) items.Add(i); return true; },
                () => null, log => true, 100));
            Assert.Equal(Enumerable.Range(66, 34), items.OrderBy(m => m));

            // a failed page is not recorded as done, so the restart does it again
            var store = new Win32KeyStore("Software\\PriderenTests\\Library" + Guid.NewGuid().ToString("N"));
            // Page 0 succeeds and page 1 fails, so the run as a whole returns false.
            Assert.False(new PagedMultiThreadedWorker(1, store).Execute(p => p.PageIndex == 0, () => null, 2, 10, null));
            var done = new System.Collections.Concurrent.ConcurrentDictionary<int, bool>();
            // The same store and arguments are used, so the callback sees Done true for page 0,
            // recorded by the first run, and false for page 1.
            Assert.True(new PagedMultiThreadedWorker(1, store).Execute(p => { done[p.PageIndex] = p.Done; return true; }, () => null, 2, 10, null));
            Assert.Equal(new[] { true, false }, new[] { done[0], done[1] });

            // a second run of the same worker after a failed one
            var worker = new PagedMultiThreadedWorker(1);
            // The callback's exception comes out of Execute, and the next line shows that the
            // failed run does not stop a second run of the same instance.
            Assert.ThrowsAny<Exception>(() => worker.Execute(p => throw new InvalidOperationException("kaputt"), () => null, 1, 10, null));
            Assert.True(worker.Execute(p => true, () => null, 2, 10, null));

            var signal = new Signal();
            signal.Set();
            Signal.WaitFor(TimeSpan.Zero, signal);
        }

        [Fact]
        public void L16_L17_Images_and_EPS()
        {
            // top half red, bottom half blue; its width and height come from the bitmap's parameters
            var image = new Bitmap(10, 10);
            using (var g = Graphics.FromImage(image))
            {
                g.Clear(Color.Blue);
                g.FillRectangle(Brushes.Red, 0, 0, 10, 5);
            }
            var xml = new XmlDocument();
            xml.LoadXml("<bitmap width='40' height='20'><image name='bild' proportional='false'/></bitmap>");
            // proportional='false' stretches the 10 by 10 source to 40 by 20, so each source row
            // becomes two. Red rows 0 to 4 become rows 0 to 9 and blue fills rows 10 to 19, which
            // the pixel checks at x 35 sample.
            Bitmap bitmap = new BitmapFactory(CultureInfo.InvariantCulture, new Dictionary<string, XmlElement>(),
                new Dictionary<string, ImageInfo> { { "bild", new ImageInfo { Image = image } } }).Execute(xml.DocumentElement);
            Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(35, 5).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(35, 15).ToArgb());

            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // German formatting uses a decimal comma, but the assertion expects a point, so the
            // EPS text must ignore the thread culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Each channel is divided by 255: 255 gives 1, 0 gives 0 and 51 gives 0.2.
                Assert.Contains("1 0 0.2 setrgbcolor", new SELTARIX.Library.EPS.EPSFile().SetColor(Color.FromArgb(255, 0, 51)).ToEPSString());
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void L19_Web_helpers()
        {
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, new DataUri("AQIDBAUG", null).Data);
            var builder = new Web.UriBuilder(new Uri("http://127.0.0.1/liste"));
            // A bool is written in lower case.
            builder.AddParamIfNoNull("aktiv", true);
            Assert.Equal("http://127.0.0.1/liste?aktiv=true", builder.ToString());
            // The pair's key differs from the existing one only in case, so it replaces the value
            // of seite and the existing spelling of the name stays.
            var copy = new Web.UriBuilderEx(new Web.UriBuilderEx(new Uri("http://127.0.0.1/liste?seite=1")), new KeyValuePair<string, string>("Seite", "2"));
            Assert.Equal("http://127.0.0.1/liste?seite=2", copy.ToUri().AbsoluteUri);
            // query values are taken unescaped and whole
            Assert.Equal("http://127.0.0.1/liste?suche=a%20b", new Web.UriBuilderEx(new Uri("http://127.0.0.1/liste?suche=a%20b")).ToUri().AbsoluteUri);
            // The trailing equals signs stay part of the value; the query is not split at them.
            Assert.Equal("YQ==", new Web.UriBuilderEx(new Uri("http://127.0.0.1/liste?token=YQ==")).Parameters["token"]);
            // Only path and query come back, with the new parameter appended after an ampersand.
            Assert.Equal("/shop?token=YQ==&p=2", Strings.MakeURLWithParameters(new Uri("http://127.0.0.1/shop?token=YQ=="), "p=2"));
        }
    }
}
