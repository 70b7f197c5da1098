using System.Drawing;
using System.Drawing.Drawing2D;

namespace ValmeTor.Properties
{
    /// <summary>
    /// The images of the add-on's Windows Forms windows. The original bitmaps are not part of the
    /// sources, so each is drawn once, plainly, at the size the windows lay out for it.
    /// </summary>
    internal static class Resources
    {
        private static Bitmap myYellowArrow, myCopyHS, myFindHS, myCheckGrammarHS, myMRP, myMRP88, myMRP88Panel;

        /// <summary>The arrow before an item code that opens the item (12 x 12).</summary>
        internal static Bitmap YellowArrow
        {
            get { return myYellowArrow ?? (myYellowArrow = Draw(12, 12, g => g.FillPolygon(Brushes.Gold, new[] { new Point(2, 1), new Point(10, 6), new Point(2, 11) }))); }
        }

        internal static Bitmap CopyHS
        {
            get { return myCopyHS ?? (myCopyHS = Draw(16, 16, g => { g.DrawRectangle(Pens.DimGray, 1, 1, 9, 10); g.FillRectangle(Brushes.White, 5, 4, 9, 10); g.DrawRectangle(Pens.DimGray, 5, 4, 9, 10); })); }
        }

        internal static Bitmap FindHS
        {
            get { return myFindHS ?? (myFindHS = Draw(16, 16, g => { g.DrawEllipse(Pens.DimGray, 1, 1, 9, 9); g.DrawLine(new Pen(Color.DimGray, 2), 9, 9, 14, 14); })); }
        }

        internal static Bitmap CheckGrammarHS
        {
            get { return myCheckGrammarHS ?? (myCheckGrammarHS = Draw(16, 16, g => g.DrawLines(new Pen(Color.ForestGreen, 2), new[] { new Point(2, 8), new Point(6, 12), new Point(14, 3) }))); }
        }

        /// <summary>The logo of the MRP results window.</summary>
        internal static Bitmap MRP
        {
            get { return myMRP ?? (myMRP = Logo(120, 60, Color.SteelBlue)); }
        }

        internal static Bitmap MRP88
        {
            get { return myMRP88 ?? (myMRP88 = Logo(120, 78, Color.FromArgb(40, 80, 130))); }
        }

        /// <summary>The background of the top panel in the Royale skin.</summary>
        internal static Bitmap MRP88Panel
        {
            get
            {
                return myMRP88Panel ?? (myMRP88Panel = Draw(800, 78, g =>
                {
                    using (LinearGradientBrush brush = new LinearGradientBrush(new Rectangle(0, 0, 800, 78), Color.FromArgb(234, 241, 246), Color.FromArgb(208, 214, 220), LinearGradientMode.Vertical))
                        g.FillRectangle(brush, 0, 0, 800, 78);
                }));
            }
        }

        private static Bitmap Logo(int width, int height, Color color)
        {
            return Draw(width, height, g =>
            {
                using (Font font = new Font(FontFamily.GenericSansSerif, height / 3f, FontStyle.Bold))
                using (SolidBrush brush = new SolidBrush(color))
                    g.DrawString("MRP", font, brush, 4, height / 4f);
            });
        }

        private static Bitmap Draw(int width, int height, System.Action<Graphics> paint)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                paint(g);
            }
            return bitmap;
        }
    }
}
