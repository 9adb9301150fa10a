/*
 * Prints a DataTable as a paged grid through a PrintDocument whose PrintPage event the constructor
 * wires to PrintReport. Most public setters keep their value in a backing field and also copy it
 * into a working field, and PrintReport reads only the working fields. InitializeFields fills
 * those working fields from the defaults once, at construction. PrintReport runs once per page and
 * draws the optional logo and title, the column header row and as many body rows as fit. The next
 * row index and the running column totals are kept in fields between pages, and they are reset
 * after the last page so the document can be printed again.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Data;

namespace ReportLibrary
{
    public partial class ReportClass
    {
        /// <summary>
        /// Incremented at the start of every PrintReport call and set back to 0 after the last
        /// page, so a value of 1 marks the first page of a print job.
        /// </summary>
        int PageCount = 0; // current printed page
        /// <summary>
        /// Index of the next DataTable row to print; it carries over between PrintReport calls so
        /// each page continues where the previous one stopped.
        /// </summary>
        int ReportRowCount = 0; // track the printed line count to determine when to stop printing
        /// <summary>
        /// Running sum of the numeric cells in each column, sized to the column count on the first
        /// page and cut back to length 0 after the last page.
        /// </summary>
        decimal[] TotCol = new decimal[0]; // totals amounts
        /// <summary>
        /// True for a column once at least one of its cells parsed as a number; the totals row
        /// leaves the other columns blank.
        /// </summary>
        bool[] bTotCol = new bool[0]; // columns that hold a numeric cell
        /// <summary>
        /// Bound in the constructor, so replacing ReportPrintDocument later changes neither MyDoc
        /// nor the PrintPage handler.
        /// </summary>
        public PrintDocument MyDoc; // points to the printdocument
        /// <summary>
        /// Holds the same table reference the ReportSource setter receives; the default table has
        /// no columns.
        /// </summary>
        DataTable dt = new DataTable();

        /// <summary>
        /// Working copies of the settings, written by the property setters and InitializeFields and
        /// read by the printing code.
        /// </summary>
        bool bIsLandscape;
        bool bReportHasLogo;
        bool bReportHasTitle;
        bool bReportTitleFirstPageOnly;
        int iReportLogoHeight;
        int iReportLogoWidth;
        int iReportTitleHeight;
        Font fntReportTitleFont;
        Font fntReportHeaderFont;
        Font fntReportBodyFont;
        Brush brReportTitleFontColor;
        Brush brReportHeaderBackgroundColor;
        Brush brReportHeaderFontColor;
        bool bReportHideGrid;
        StringAlignment saReportHeaderCellAlignment;
        StringAlignment saReportTitleAlignment;
        StringAlignment saReportNumericAlignment;
        bool bReportShowTotals;
        int iTableWidth;
        string sReportTitle;
        Image imReportLogo;
        int iHeaderRowHeight;
        int iRowHeight;

        /// <summary>
        /// Backing fields with their defaults; sizes and widths are in hundredths of an inch and
        /// are scaled by PrintReport.
        /// </summary>
        private PrintDocument _ReportPrintDocument = new PrintDocument();
        private bool _IsLandscape = false;
        private DataTable _ReportSource;
        private int _TableWidth = 0;
        private int _RowHeight = 20;
        private int _HeaderRowHeight = 30;
        private int _TitleHeight = 40;
        private int _LogoHeight = 75;
        private int _LogoWidth = 150;
        private StringAlignment _NumericAlignment = StringAlignment.Near;
        private StringAlignment _TitleAlignment = StringAlignment.Center;
        private StringAlignment _HeaderCellAlignment = StringAlignment.Near;
        private Brush _TitleFontColor = Brushes.Black;
        private Brush _HeaderFontColor = Brushes.Black;
        private Brush _HeaderBackgroundColor = Brushes.White;
        private Font _TitleFont = new Font("Arial", 12, FontStyle.Bold);
        private Font _HeaderFont = new Font("Arial", 9, FontStyle.Bold);
        private Font _BodyFont = new Font("Arial", 8);
        private bool _HideGrid = true;
        private bool _HasTitle = false;
        private bool _ReportTitleFirstPageOnly = true;
        private string _ReportTitle = "";
        private Image _ReportLogo;
        private bool _ReportHasLogo = false;
        private bool _ReportShowTotals = false;

        public ReportClass() // Constructor
        {
            // MyDoc must be assigned before the handler is attached, because the handler is added
            // to MyDoc.
            MyDoc = ReportPrintDocument; // this class wraps the report's printdocument
            MyDoc.PrintPage += new PrintPageEventHandler(PrintReport); // declare which method should be called to print the instance
            // Runs after the handler is attached; without it the working fields would stay null or
            // zero until each property was set.
            InitializeFields(); // set initial configuration values for this instance
        }

        public PrintDocument ReportPrintDocument
        {
            get
            {
                return _ReportPrintDocument;
            }
            set
            {
                _ReportPrintDocument = value;
            }
        }
        public bool IsLandscape
        {
            get
            {
                return _IsLandscape;
            }
            set
            {
                _IsLandscape = value;
                // Also changes the document's default page settings, so the page and margin bounds
                // PrintReport receives follow the orientation.
                MyDoc.DefaultPageSettings.Landscape = value;
                bIsLandscape = value;
            }
        }
        public DataTable ReportSource
        {
            get
            {
                return _ReportSource;
            }
            set
            {
                _ReportSource = value;
                dt = value;
            }
        }
        public int TableWidth
        {
            get
            {
                return _TableWidth;
            }
            set
            {
                _TableWidth = value;
                iTableWidth = _TableWidth;
            }
        }
        public int RowHeight
        {
            get
            {
                return _RowHeight;
            }
            set
            {
                _RowHeight = value;
                iRowHeight = _RowHeight;
            }
        }
        public int HeaderRowHeight
        {
            get
            {
                return _HeaderRowHeight;
            }
            set
            {
                _HeaderRowHeight = value;
                iHeaderRowHeight = _HeaderRowHeight;
            }
        }
        public int TitleHeight
        {
            get
            {
                return _TitleHeight;
            }
            set
            {
                _TitleHeight = value;
                iReportTitleHeight = _TitleHeight;
            }
        }
        public int LogoHeight
        {
            get
            {
                return _LogoHeight;
            }
            set
            {
                _LogoHeight = value;
                iReportLogoHeight = _LogoHeight;
            }
        }
        public int LogoWidth
        {
            get
            {
                return _LogoWidth;
            }
            set
            {
                _LogoWidth = value;
                iReportLogoWidth = _LogoWidth;
            }
        }
        public StringAlignment NumericAlignment
        {
            get
            {
                return _NumericAlignment;
            }
            set
            {
                _NumericAlignment = value;
                saReportNumericAlignment = _NumericAlignment;
            }
        }
        public StringAlignment TitleAlignment
        {
            get
            {
                return _TitleAlignment;
            }
            set
            {
                _TitleAlignment = value;
                saReportTitleAlignment = _TitleAlignment;
            }
        }
        public StringAlignment HeaderCellAlignment
        {
            get
            {
                return _HeaderCellAlignment;
            }
            set
            {
                _HeaderCellAlignment = value;
                saReportHeaderCellAlignment = _HeaderCellAlignment;
            }
        }
        public Brush TitleFontColor
        {
            get
            {
                return _TitleFontColor;
            }
            set
            {
                _TitleFontColor = value;
                brReportTitleFontColor = _TitleFontColor;
            }
        }
        public Brush HeaderFontColor
        {
            get
            {
                return _HeaderFontColor;
            }
            set
            {
                _HeaderFontColor = value;
                brReportHeaderFontColor = _HeaderFontColor;
            }
        }
        public Brush HeaderBackgroundColor
        {
            get
            {
                return _HeaderBackgroundColor;
            }
            set
            {
                _HeaderBackgroundColor = value;
                brReportHeaderBackgroundColor = _HeaderBackgroundColor;
            }
        }
        public Font TitleFont
        {
            get
            {
                return _TitleFont;
            }
            set
            {
                _TitleFont = value;
                fntReportTitleFont = _TitleFont;
            }
        }
        public Font HeaderFont
        {
            get
            {
                return _HeaderFont;
            }
            set
            {
                _HeaderFont = value;
                fntReportHeaderFont = _HeaderFont;
            }
        }
        public Font BodyFont
        {
            get
            {
                return _BodyFont;
            }
            set
            {
                _BodyFont = value;
                fntReportBodyFont = _BodyFont;
            }
        }
        public bool HideGrid
        {
            get
            {
                return _HideGrid;
            }
            set
            {
                _HideGrid = value;
                bReportHideGrid = _HideGrid;
            }
        }
        public bool HasTitle
        {
            get
            {
                return _HasTitle;
            }
            set
            {
                _HasTitle = value;
                bReportHasTitle = _HasTitle;
            }
        }
        public bool ReportTitleFirstPageOnly
        {
            get
            {
                return _ReportTitleFirstPageOnly;
            }
            set
            {
                _ReportTitleFirstPageOnly = value;
                bReportTitleFirstPageOnly = _ReportTitleFirstPageOnly;
            }
        }
        public string ReportTitle
        {
            get
            {
                return _ReportTitle;
            }
            set
            {
                _ReportTitle = value;
                sReportTitle = _ReportTitle;
            }
        }
        public Image ReportLogo
        {
            get
            {
                return _ReportLogo;
            }
            set
            {
                _ReportLogo = value;
                imReportLogo = _ReportLogo;
            }
        }
        public bool ReportHasLogo
        {
            get
            {
                return _ReportHasLogo;
            }
            set
            {
                _ReportHasLogo = value;
                bReportHasLogo = _ReportHasLogo;
            }
        }
        public bool ReportShowTotals
        {
            get
            {
                return _ReportShowTotals;
            }
            set
            {
                _ReportShowTotals = value;
                bReportShowTotals = _ReportShowTotals;
            }
        }

        /// <summary>
        /// Copies every property's current value into its working field; setters already do this,
        /// so this call matters for settings whose setter never ran.
        /// </summary>
        private void InitializeFields()
        {
            // set configuration values for this instance
            bIsLandscape = IsLandscape;
            bReportHasLogo = ReportHasLogo;
            bReportHasTitle = HasTitle;
            bReportTitleFirstPageOnly = ReportTitleFirstPageOnly;

            iReportLogoHeight = LogoHeight;
            iReportLogoWidth = LogoWidth;
            iReportTitleHeight = TitleHeight;

            fntReportTitleFont = TitleFont;
            fntReportHeaderFont = HeaderFont;
            fntReportBodyFont = BodyFont;

            brReportTitleFontColor = TitleFontColor;
            brReportHeaderBackgroundColor = HeaderBackgroundColor;
            brReportHeaderFontColor = HeaderFontColor;

            bReportHideGrid = HideGrid;

            saReportHeaderCellAlignment = HeaderCellAlignment;
            saReportTitleAlignment = TitleAlignment;
            saReportNumericAlignment = NumericAlignment;
            bReportShowTotals = ReportShowTotals;
            iTableWidth = TableWidth;
            sReportTitle = ReportTitle;
            imReportLogo = ReportLogo;

            iHeaderRowHeight = HeaderRowHeight;
            iRowHeight = RowHeight;
        }

        /// <summary>
        /// Replaces arr with a new zero-filled array of the given length and copies the first
        /// min(old length, length) values into it. For example, growing from 3 to 5 keeps the 3
        /// values and adds two zeros, while shrinking to 0 copies nothing.
        /// </summary>
        private void ReDim(ref decimal[] arr, int length)
        {
            // Implement the redim statement
            decimal[] newArray = new decimal[length];
            if (length > arr.Length)
            {
                Array.Copy(arr, 0, newArray, 0, arr.Length);
                arr = newArray;
            }
            else
            {
                Array.Copy(arr, 0, newArray, 0, length);
                arr = newArray;
            }
        }

        /// <summary>
        /// Returns true only when Decimal.Parse succeeds with the current culture; a format error,
        /// an overflow or a null string throws and gives false.
        /// </summary>
        public Boolean IsNumeric(String s)
        {
            try
            {
                Decimal.Parse(s);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Measures each cell's text wrapped to colWidth and keeps the tallest height plus 2. For
        /// example, cells measuring 12 and 25 give 27. If any measurement throws, defaultValue plus
        /// 2 is used instead. The font parameter shadows the field of the same name.
        /// </summary>
        private float GetRowHeight(Object[] oaRow, Font fntReportBodyFont, int colWidth, int defaultValue, PrintPageEventArgs e)
        {
            float maxHeight = 0, height = 0;

            try
            {
                // calculate the maximum row height based on its contents
                for (int i = 0; i <= oaRow.GetUpperBound(0); i++)
                {
                    height = e.Graphics.MeasureString(oaRow[i].ToString(), fntReportBodyFont, colWidth).Height;
                    maxHeight = Math.Max(maxHeight, height);
                }
            }
            catch
            {
                maxHeight = defaultValue;
            }
            return maxHeight + 2;
        }

        private void PrintReport(object sender, PrintPageEventArgs e)
        {
            // print one page of the report, called by the printdocument for each page
            // Mono places text in the surface's own unit whatever the page unit:
            // points on paper, pixels of a hundredth of an inch in a preview
            bool bPreview = MyDoc.PrintController.IsPreview;
            // Picks the page unit per target so drawn text and the scaled sizes use the same unit.
            e.Graphics.PageUnit = bPreview ? GraphicsUnit.Display : GraphicsUnit.Point;
            // For example, a 100 hundredths of an inch margin becomes 72 points on paper and stays
            // 100 in a preview.
            float fPt = bPreview ? 1F : 0.72F; // page units in a hundredth of an inch, the unit of the sizes and margins
            RectangleF rcMargins = new RectangleF(e.MarginBounds.X * fPt, e.MarginBounds.Y * fPt, e.MarginBounds.Width * fPt, e.MarginBounds.Height * fPt);
            int iColCount = dt.Columns.Count;
            // A TableWidth of 0 or less fills the margin width. With a 650 wide margin and 5
            // columns, each column is 130 wide.
            float fWidth = (iTableWidth > 0) ? iTableWidth * fPt : rcMargins.Width; // table width
            float fColWidth = fWidth / iColCount; // the columns share the width equally
            float fTop = rcMargins.Top; // where the next line goes
            // Row heights are measured in page units, so this minimum is scaled to the same unit
            // before it is compared with them.
            float fRowMin = iRowHeight * fPt; // the least height of a row
            StringFormat sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            int i = 0;

            PageCount++;
            // Fresh totals arrays are created only on the first page so the sums build up across
            // every page of one job.
            if (PageCount == 1)
            {
                ReDim(ref TotCol, iColCount);
                bTotCol = new bool[iColCount];
            }

            // the heading: logo and title
            if (PageCount == 1 || !bReportTitleFirstPageOnly)
            {
                // The logo sits at the left margin with the configured size, and fTop moves down
                // by its height so the title is drawn beneath it.
                if (bReportHasLogo)
                {
                    e.Graphics.DrawImage(imReportLogo, rcMargins.Left, fTop, iReportLogoWidth * fPt, iReportLogoHeight * fPt);
                    fTop += iReportLogoHeight * fPt;
                }
                if (bReportHasTitle)
                {
                    // The StringFormat is shared by every draw on the page, so its alignment is
                    // set again before each kind of text.
                    sf.Alignment = saReportTitleAlignment;
                    e.Graphics.DrawString(sReportTitle, fntReportTitleFont, brReportTitleFontColor, new RectangleF(rcMargins.Left, fTop, fWidth, iReportTitleHeight * fPt), sf);
                    fTop += iReportTitleHeight * fPt;
                }
            }

            // the header row, on every page
            sf.Alignment = saReportHeaderCellAlignment;
            // The header row is drawn on every page at the current fTop, below the heading when
            // one was drawn.
            for (i = 0; i < iColCount; i++)
            {
                RectangleF rcCell = new RectangleF(rcMargins.Left + i * fColWidth, fTop, fColWidth, iHeaderRowHeight * fPt);
                e.Graphics.FillRectangle(brReportHeaderBackgroundColor, rcCell);
                DrawCell(e.Graphics, dt.Columns[i].ColumnName, fntReportHeaderFont, brReportHeaderFontColor, rcCell, sf);
            }
            fTop += iHeaderRowHeight * fPt;

            // the body rows, as many as fit on the page
            while (ReportRowCount < dt.Rows.Count)
            {
                Object[] oaRow = dt.Rows[ReportRowCount].ItemArray;
                // The row is as tall as its tallest wrapped cell but never lower than the minimum
                // row height.
                float fRowHeight = Math.Max(fRowMin, GetRowHeight(oaRow, fntReportBodyFont, (int)fColWidth, (int)fRowMin, e));
                // The fit check comes before drawing and before ReportRowCount moves on, so a row
                // that does not fit is printed first on the next page and its numbers are added to
                // the totals only once.
                if (fTop + fRowHeight > rcMargins.Bottom)
                {
                    e.HasMorePages = true; // the row starts the next page
                    return;
                }
                for (i = 0; i < iColCount; i++)
                {
                    string sCell = oaRow[i].ToString();
                    // Non-numeric cells are reset to near alignment because the previous cell may
                    // have left the numeric alignment in place.
                    sf.Alignment = StringAlignment.Near;
                    if (IsNumeric(sCell))
                    {
                        sf.Alignment = saReportNumericAlignment;
                        // Totals are added while each cell is drawn, so they include only rows
                        // that were actually printed.
                        TotCol[i] += Decimal.Parse(sCell);
                        bTotCol[i] = true;
                    }
                    DrawCell(e.Graphics, sCell, fntReportBodyFont, Brushes.Black, new RectangleF(rcMargins.Left + i * fColWidth, fTop, fColWidth, fRowHeight), sf);
                }
                fTop += fRowHeight;
                ReportRowCount++;
            }

            // the totals row after the last row
            if (bReportShowTotals)
            {
                // If the totals row does not fit, the next call finds ReportRowCount equal to the
                // row count, skips the body loop and prints the heading, the header and the
                // totals.
                if (fTop + fRowMin > rcMargins.Bottom)
                {
                    e.HasMorePages = true; // the totals start the next page
                    return;
                }
                sf.Alignment = saReportNumericAlignment;
                for (i = 0; i < iColCount; i++)
                {
                    // Columns that never held a numeric cell show an empty string rather than a
                    // zero.
                    DrawCell(e.Graphics, bTotCol[i] ? TotCol[i].ToString() : "", fntReportBodyFont, Brushes.Black, new RectangleF(rcMargins.Left + i * fColWidth, fTop, fColWidth, fRowMin), sf);
                }
            }

            // the last page: start again for the next print
            PageCount = 0;
            // HasMorePages is still false on this path, which ends the print job; clearing the
            // counters lets the next print start from the first row with zero totals.
            ReportRowCount = 0;
            ReDim(ref TotCol, 0);
        }

        /// <summary>
        /// Text is drawn before the border, and both use the same rectangle so adjacent cells share
        /// their edges.
        /// </summary>
        private void DrawCell(Graphics g, string sText, Font fnt, Brush br, RectangleF rcCell, StringFormat sf)
        {
            // draw a cell's text and, unless the grid is hidden, its border
            g.DrawString(sText, fnt, br, rcCell, sf);
            if (!bReportHideGrid)
            {
                g.DrawRectangle(Pens.Black, rcCell.X, rcCell.Y, rcCell.Width, rcCell.Height);
            }
        }
    }
}
