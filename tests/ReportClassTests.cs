/*
 * Tests ReportClass by printing through a PreviewPrintController, so pages come back as images
 * instead of going to paper. Helpers build a two-column string table, wire a report to the preview
 * controller, collect the page images, encode them as PNG for exact byte comparison, and work out
 * how many rows fit on a page. Each test then counts pages, compares PNG bytes or samples a pixel.
 * Report must set up a report before Pages is called, since Pages reads the preview controller
 * back.
 */
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using Xunit;

namespace ReportLibrary.Tests
{
    public class ReportClassTests
    {
        /// <summary>
        /// Both columns hold strings, so "2.5" and "" reach the report as text; there is one row
        /// per argument, and no arguments gives a header-only table.
        /// </summary>
        static DataTable Table(params string[] saAmounts)
        {
            // a text column and an amount column
            DataTable dt = new DataTable();
            dt.Columns.Add("Name");
            dt.Columns.Add("Amount");
            foreach (string s in saAmounts)
            {
                dt.Rows.Add("Name", s);
            }
            return dt;
        }

        static ReportClass Report(DataTable dt)
        {
            ReportClass report = new ReportClass();
            report.ReportSource = dt;
            // Pages relies on this controller; without it Print goes to a printer and no page
            // images can be read back.
            report.ReportPrintDocument.PrintController = new PreviewPrintController();
            return report;
        }

        static Bitmap[] Pages(ReportClass report)
        {
            // print without paper
            report.ReportPrintDocument.Print();
            // GetPreviewPageInfo has one entry per page of the most recent Print call.
            return ((PreviewPrintController)report.ReportPrintDocument.PrintController).GetPreviewPageInfo().Select(p => (Bitmap)p.Image).ToArray();
        }

        static byte[] Png(Image im)
        {
            MemoryStream ms = new MemoryStream();
            // ToArray copies the whole buffer whatever the stream position, so the stream need not
            // be rewound.
            im.Save(ms, ImageFormat.Png);
            return ms.ToArray();
        }

        static int RowsPerPage(ReportClass report)
        {
            // rows of RowHeight that fit under the header row inside the margins
            PageSettings ps = report.ReportPrintDocument.DefaultPageSettings;
            // Sizes are in hundredths of an inch; for example, 1100-high paper with 100 margins, a
            // 30 header row and 20 rows gives (1100 − 200 − 30) / 20 = 43 by integer division.
            return (ps.PaperSize.Height - ps.Margins.Top - ps.Margins.Bottom - report.HeaderRowHeight) / report.RowHeight;
        }

        [Fact]
        public void PrintsTableOnAsManyPagesAsItsRowsNeed()
        {
            ReportClass report = Report(Table());
            report.HasTitle = true;
            report.ReportTitle = "Title";
            report.ReportHasLogo = true;
            report.ReportLogo = new Bitmap(10, 10);
            report.HideGrid = false;
            report.ReportShowTotals = true;
            // These rows exactly fill a plain page, so the space taken by the title, logo and
            // totals must push the output onto a second page.
            report.ReportSource = Table(Enumerable.Repeat("1", RowsPerPage(report)).ToArray());
            Assert.Equal(2, Pages(report).Length);
        }

        [Fact]
        public void IsNumericTellsNumbersFromText()
        {
            ReportClass report = new ReportClass();
            Assert.True(report.IsNumeric("-12.50"));
            Assert.False(report.IsNumeric("12 apples"));
            Assert.False(report.IsNumeric(""));
        }

        [Fact]
        public void RowThatDoesNotFitStartsNextPage()
        {
            ReportClass report = Report(Table());
            int iRows = RowsPerPage(report);
            // Even with no rows, one page prints, holding the header row.
            Assert.Single(Pages(report)); // no rows: the header row alone
            report.ReportSource = Table(Enumerable.Repeat("1", iRows).ToArray());
            Assert.Single(Pages(report));
            // Adding one long row and removing the first keeps the count at iRows, so the second
            // page comes only from the wrapped row's extra height.
            report.ReportSource.Rows.Add(string.Join(" ", Enumerable.Repeat("wrapped", 60)), "1");
            report.ReportSource.Rows.RemoveAt(0);
            Assert.Equal(2, Pages(report).Length); // a wrapped row is taller
            // The wrapped row, now last at iRows − 1, is shortened back to one line, so here the
            // second page comes from the totals row alone.
            report.ReportSource.Rows[iRows - 1][0] = "Name";
            report.ReportShowTotals = true;
            Assert.Equal(2, Pages(report).Length); // the totals row after a full page
            report.ReportShowTotals = false;
            // Landscape lowers the page height, so the same iRows rows that filled a portrait page
            // overflow.
            report.IsLandscape = true;
            Assert.Equal(2, Pages(report).Length);
        }

        [Fact]
        public void TotalsRowAddsUpNumericCellsUnderTheirColumn()
        {
            ReportClass report = Report(Table("1", "", "2.5"));
            report.ReportShowTotals = true;
            report.NumericAlignment = StringAlignment.Far;
            ReportClass expected = Report(Table("1", "", "2.5"));
            // The expected report shows 1 + 2.5 = 3.5 as an ordinary row with a blank name, and
            // the blank amount adds nothing; equal PNGs mean the totals row draws like that row.
            expected.ReportSource.Rows.Add("", "3.5");
            expected.NumericAlignment = StringAlignment.Far;
            Assert.Equal(Png(Pages(expected)[0]), Png(Pages(report)[0]));
        }

        [Fact]
        public void HeadingIsOnFirstPageOnlyUnlessAskedForEveryPage()
        {
            ReportClass report = Report(Table(Enumerable.Repeat("1", 60).ToArray()));
            report.HasTitle = true;
            report.HeaderBackgroundColor = Brushes.Red;
            PageSettings ps = report.ReportPrintDocument.DefaultPageSettings;
            // With 60 rows there are two pages; at this point the title band is expected to be
            // white and the red header row is expected to show.
            Point pt = new Point(ps.Margins.Left + 10, ps.Margins.Top + 10); // inside the title band, or the header row where there is no title
            Assert.Equal(new[] { Color.White.ToArgb(), Color.Red.ToArgb() }, Pages(report).Select(p => p.GetPixel(pt.X, pt.Y).ToArgb()));
            report.ReportTitleFirstPageOnly = false;
            Assert.Equal(new[] { Color.White.ToArgb(), Color.White.ToArgb() }, Pages(report).Select(p => p.GetPixel(pt.X, pt.Y).ToArgb()));
        }

        [Fact]
        public void GridIsDrawnOnlyWhenNotHidden()
        {
            ReportClass report = Report(Table("1"));
            // HideGrid is left at the report's default here, so the test needs that default to
            // hide the grid.
            byte[] baHidden = Png(Pages(report)[0]);
            report.HideGrid = false;
            Assert.NotEqual(baHidden, Png(Pages(report)[0]));
        }

        [Fact]
        public void SecondPrintHasTheSamePages()
        {
            ReportClass report = Report(Table(Enumerable.Repeat("1", 60).ToArray()));
            report.ReportShowTotals = true;
            // A second print from the same report must not carry over state such as the row
            // position or running totals; the PNGs are compared page by page.
            byte[][] baFirst = Pages(report).Select(Png).ToArray();
            Assert.Equal(baFirst, Pages(report).Select(Png));
        }
    }
}
