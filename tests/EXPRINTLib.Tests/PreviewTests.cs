/*
 * Checks the page layout of the print preview. The test configures a print object with a marked-up
 * caption at the top, landscape orientation and centring, and gives it a 400 by 200 blue panel to
 * print. Preview blocks while its window is open, so a timer captures the page images and closes
 * the window. The page is then scanned pixel by pixel for the blue area to measure where the
 * object was placed.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EXPRINTLib;
using Xunit;

namespace EXPRINTLib.Tests
{
    public class PreviewTests
    {
        // Sets up the print object the way the operations-sequence diagram does, previews a chart
        // control and reads the pages back from the preview window.
        [Fact]
        public void PreviewPagesHoldTheObjectLandscapeCentredBelowTheCaption()
        {
            Print print = new PrintClass();
            print.Caption = "<br><b><u>Demo company</u></b><br>Production order:\t4711";
            print.Font.Name = "DejaVu Sans";
            print.Font.Size = 12m;
            print.CaptionPosition = PositionEnum.exTop;
            print.CaptionAlignment = AlignmentEnum.LeftAlignment;
            print.PageOrientation = PageOrientationEnum.exLandscape;
            print.set_Settings(FieldsEnum.exCenter, 1);
            // The maximum proportional width is read before the object to print is assigned.
            int maxWidth = (int)print.get_Settings(FieldsEnum.exMaxProportionalWidth);
            print.PrintExt = new Panel { Width = 400, Height = 200, BackColor = Color.Blue };

            var pages = new List<Bitmap>();
            // The timer fires on the UI thread while the preview window runs its message loop,
            // which lets it act even though Preview has not returned.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                // The newest open form is taken as the preview window; its first control holds one
                // PictureBox for each page.
                Form window = Application.OpenForms[Application.OpenForms.Count - 1];
                foreach (PictureBox box in window.Controls[0].Controls)
                    pages.Add(new Bitmap(box.Image));
                // Closing the window lets the blocked Preview call return.
                window.Close();
            };
            timer.Start();
            print.Preview();

            Bitmap page = Assert.Single(pages);
            Assert.True(page.Width > page.Height);
            int top = 0, left = 0;
            while (page.GetPixel(page.Width / 2, top).ToArgb() != Color.Blue.ToArgb()) top++;
            while (page.GetPixel(left, top + 10).ToArgb() != Color.Blue.ToArgb()) left++;
            // Centred means an equal margin on both sides; on a page 1100 pixels wide the panel
            // starts at (1100 - 400) / 2 = 350.
            Assert.Equal((page.Width - 400) / 2, left);
            Assert.True(top > 80, "the chart starts below the caption");
            // The expected value ties the setting to the page width: a 1100-pixel page gives 1000.
            Assert.Equal(page.Width - 100, maxWidth);
        }
    }
}
