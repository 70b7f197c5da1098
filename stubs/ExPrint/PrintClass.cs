// Stand-in for the ExPrint print-preview ActiveX control (native exprint.dll, ProgID "Exontrol.Print",
// the COM class behind EXPRINTLib.PrintClass), which cannot run here: there is no COM under Mono.
// It keeps what callers set (caption, font, orientation, settings, the object to print) and draws
// the printed object into page bitmaps that Preview shows in a window of its own:
// - a Windows Forms control is drawn as it shows on screen, with its child controls (a list box with
//   its items), scaled down to the printable width
//   (centred with exCenter = 1) and continued on further pages when it is longer than one page;
// - an IPrintExt draws each page itself: DrawPage gets the page's System.Drawing.Graphics as Options
//   (hDC is 0, a device handle does not fit in an int here), a PreviewPage with the page number and
//   the printable rectangle, and sets pbContinue when another page follows.
// Pages are A4 (paper and margins in 1/100 inch, drawn at 100 pixels an inch); the caption (simple
// HTML: <br> breaks lines, other tags are dropped) is drawn in the header or footer of each page.
// There is no printer here: DoPrint, CopyTo and the picture and icon members are not supported.
// A host that creates ActiveX items by ProgID finds this class by its ProgId attribute; the object
// (and its Font) is a MarshalByRefObject so that an add-on in another process uses it in place.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace EXPRINTLib
{
    [ProgId("Exontrol.Print")]
    public class PrintClass : MarshalByRefObject, Print
    {
        private readonly Dictionary<FieldsEnum, object> settings = new Dictionary<FieldsEnum, object>
        {
            { FieldsEnum.exPageOrientation, (int)PageOrientationEnum.exPortrait },
            { FieldsEnum.exPaperWidth, 827 }, { FieldsEnum.exPaperHeight, 1169 },
            { FieldsEnum.exLeftMargin, 50 }, { FieldsEnum.exTopMargin, 50 },
            { FieldsEnum.exRightMargin, 50 }, { FieldsEnum.exBottomMargin, 50 },
            { FieldsEnum.exCenter, 0 },
        };
        private readonly Dictionary<ItemCaptionEnum, string> itemCaptions = new Dictionary<ItemCaptionEnum, string>
        {
            { ItemCaptionEnum.exPrintPreview, "Print Preview" },
        };
        private stdole.IFontDisp font = new FontDisp { Name = "Arial", Size = 10 };
        private string caption = "";
        private PositionEnum captionPosition = PositionEnum.exHeader;
        private AlignmentEnum captionAlignment = AlignmentEnum.exLeft;
        private object printExt;

        public override object InitializeLifetimeService() { return null; }

        public string Caption { set { caption = value ?? ""; } }
        public stdole.IFontDisp Font { get { return font; } }
        public void let_Font(stdole.IFontDisp ppFont) { font = ppFont; }
        public PositionEnum CaptionPosition { set { captionPosition = value; } }
        public AlignmentEnum CaptionAlignment { set { captionAlignment = value; } }
        public PageOrientationEnum PageOrientation { set { settings[FieldsEnum.exPageOrientation] = (int)value; } }
        public object PrintExt { set { printExt = value; } }
        public void let_PrintExt(object pVal) { printExt = pVal; }
        public string get_ItemCaption(ItemCaptionEnum Item) { string text; return itemCaptions.TryGetValue(Item, out text) ? text : ""; }
        public void set_ItemCaption(ItemCaptionEnum Item, string pVal) { itemCaptions[Item] = pVal; }

        /// <summary>exMaxProportionalWidth gives the printable width in pixels: the widest the object prints unscaled.</summary>
        public object get_Settings(FieldsEnum Field)
        {
            if (Field == FieldsEnum.exMaxProportionalWidth)
                return PrintableArea().Width;
            object value;
            return settings.TryGetValue(Field, out value) ? value : null;
        }

        public void set_Settings(FieldsEnum Field, object pVal) { settings[Field] = pVal; }

        public void Preview()
        {
            List<Bitmap> pages = RenderPages();
            using (var window = new Form { Text = get_ItemCaption(ItemCaptionEnum.exPrintPreview), Width = 900, Height = 700 })
            {
                var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = Color.Gray };
                foreach (Bitmap page in pages)
                    panel.Controls.Add(new PictureBox { Image = page, Width = page.Width / 2, Height = page.Height / 2, SizeMode = PictureBoxSizeMode.Zoom, Margin = new Padding(10) });
                window.Controls.Add(panel);
                window.ShowDialog();
            }
            foreach (Bitmap page in pages)
                page.Dispose();
        }

        private Size PageSize()
        {
            int width = Convert.ToInt32(settings[FieldsEnum.exPaperWidth]), height = Convert.ToInt32(settings[FieldsEnum.exPaperHeight]);
            return Convert.ToInt32(settings[FieldsEnum.exPageOrientation]) == (int)PageOrientationEnum.exLandscape
                ? new Size(height, width) : new Size(width, height);
        }

        private Rectangle PrintableArea()
        {
            Size page = PageSize();
            int left = Convert.ToInt32(settings[FieldsEnum.exLeftMargin]), top = Convert.ToInt32(settings[FieldsEnum.exTopMargin]);
            return new Rectangle(left, top, page.Width - left - Convert.ToInt32(settings[FieldsEnum.exRightMargin]),
                page.Height - top - Convert.ToInt32(settings[FieldsEnum.exBottomMargin]));
        }

        /// <summary>
        /// Paints a control with its children into the image: Mono's DrawToBitmap paints the control
        /// alone, and a list box that is not on screen shows only its first item, so its items are
        /// drawn here. A child counts as hidden only while its parent is shown.
        /// </summary>
        private static void Draw(Control control, Bitmap image)
        {
            control.DrawToBitmap(image, new Rectangle(Point.Empty, image.Size));
            using (Graphics g = Graphics.FromImage(image))
            {
                if (control is ListBox list)
                {
                    g.Clear(list.BackColor);
                    using (var brush = new SolidBrush(list.ForeColor))
                        for (int i = Math.Max(0, list.TopIndex), y = 0; i < list.Items.Count && y < image.Height; i++, y += list.ItemHeight)
                            g.DrawString(list.GetItemText(list.Items[i]), list.Font, brush, 2, y);
                }
                // back to front: the first child is on top
                for (int i = control.Controls.Count - 1; i >= 0; i--)
                {
                    Control child = control.Controls[i];
                    if ((!child.Visible && control.Visible) || child.Width <= 0 || child.Height <= 0) continue;
                    using (var part = new Bitmap(child.Width, child.Height))
                    {
                        Draw(child, part);
                        g.DrawImage(part, child.Left, child.Top);
                    }
                }
            }
        }

        private List<Bitmap> RenderPages()
        {
            var pages = new List<Bitmap>();
            Size size = PageSize();
            Rectangle area = PrintableArea();
            string text = Regex.Replace(Regex.Replace(caption, "<br>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", "");
            var control = printExt as Control;
            Bitmap image = null;
            if (control != null)
            {
                image = new Bitmap(Math.Max(1, control.Width), Math.Max(1, control.Height));
                Draw(control, image);
            }
            using (var captionFont = new System.Drawing.Font(font.Name, (float)font.Size, font.Bold ? FontStyle.Bold : FontStyle.Regular))
            using (var format = new StringFormat())
            {
                format.SetTabStops(0, new float[] { 50 });
                format.Alignment = captionAlignment == AlignmentEnum.exCenter ? StringAlignment.Center
                    : captionAlignment == AlignmentEnum.exRight ? StringAlignment.Far : StringAlignment.Near;
                bool more = true;
                for (int index = 0; more; index++)
                {
                    var page = new Bitmap(size.Width, size.Height);
                    pages.Add(page);
                    using (Graphics g = Graphics.FromImage(page))
                    {
                        g.Clear(Color.White);
                        int captionHeight = text.Length == 0 ? 0 : (int)Math.Ceiling(g.MeasureString(text, captionFont, area.Width, format).Height);
                        var body = new Rectangle(area.X, area.Y, area.Width, area.Height - captionHeight);
                        if (captionPosition == PositionEnum.exFooter)
                            g.DrawString(text, captionFont, Brushes.Black, new RectangleF(area.X, area.Bottom - captionHeight, area.Width, captionHeight), format);
                        else
                        {
                            g.DrawString(text, captionFont, Brushes.Black, new RectangleF(area.X, area.Y, area.Width, captionHeight), format);
                            body.Y += captionHeight;
                        }
                        more = false;
                        if (image != null)
                        {
                            float scale = Math.Min(1f, body.Width / (float)image.Width);
                            int rows = Math.Max(1, (int)(body.Height / scale)), top = index * rows;
                            var source = new Rectangle(0, top, image.Width, Math.Min(rows, image.Height - top));
                            int width = (int)(image.Width * scale);
                            int x = Convert.ToInt32(settings[FieldsEnum.exCenter]) != 0 ? body.X + (body.Width - width) / 2 : body.X;
                            g.DrawImage(image, new Rectangle(x, body.Y, width, (int)(source.Height * scale)), source, GraphicsUnit.Pixel);
                            more = top + rows < image.Height;
                        }
                        else if (printExt is IPrintExt)
                            ((IPrintExt)printExt).DrawPage(g, 0, new PreviewPage { Number = index + 1, Bounds = body }, ref more);
                    }
                }
            }
            if (image != null)
                image.Dispose();
            return pages;
        }

        // Members no caller uses; no printer, picture store or event source here.
        public void __FAILEDTOIMPORTACTIVEX(int X, int Y) { throw new NotSupportedException(); }
        public void DoPrint(object ShowUI) { throw new NotSupportedException("There is no printer here; use Preview."); }
        public void ExtraCaption(object Key, object Caption, object Position, object Alignment) { throw new NotSupportedException(); }
        public string get_Encode64(object Picture) { throw new NotSupportedException(); }
        public string get_Encode64Icons(object Icons) { throw new NotSupportedException(); }
        public void Refresh() { throw new NotSupportedException(); }
        public string get_ItemToolTip(ItemCaptionEnum Item) { throw new NotSupportedException(); }
        public void set_ItemToolTip(ItemCaptionEnum Item, string pVal) { throw new NotSupportedException(); }
        public void Images(object Handle) { throw new NotSupportedException(); }
        public int ReplaceIcon(object Icon, object Index) { throw new NotSupportedException(); }
        public object get_HTMLPicture(string Key) { throw new NotSupportedException(); }
        public void set_HTMLPicture(string Key, object pVal) { throw new NotSupportedException(); }
        public int CopyTo(string Path) { throw new NotSupportedException(); }
    }

    /// <summary>The page handed to IPrintExt.DrawPage: its number (from 1) and the printable rectangle in pixels.</summary>
    public class PreviewPage : Page
    {
        public int Number;
        public Rectangle Bounds;
    }
}
