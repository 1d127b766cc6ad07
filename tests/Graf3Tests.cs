using System.Drawing;
using System.Drawing.Imaging;
using graf3;
using Xunit;

namespace Tests
{
    public class Graf3Tests
    {
        [Fact]
        public void LiteDarkAddsTheLevelAboveNeutral()
        {
            var bmp = new Bitmap(8, 8, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(bmp)) g.Clear(Color.FromArgb(100, 100, 100));
            new ImageProcess().lite_dark(bmp, new Rectangle(0, 0, 8, 8), null, 110, 0, true, true, true, false);
            Assert.Equal(110, bmp.GetPixel(4, 4).R);
        }
    }
}
