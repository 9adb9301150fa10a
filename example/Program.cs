/*
 * Builds a 45-row table of text, integer and decimal columns and draws a small logo bitmap. It
 * then sets up a ReportClass with a title, the logo, header colours, a visible grid, a totals row
 * and far-aligned numbers. Finally it sends the report's print document to the default printer and
 * writes the printer's name to the console.
 */
using System;
using System.Data;
using System.Drawing;
using ReportLibrary;

namespace Example
{
    class Program
    {
        static void Main()
        {
            // a table of text and numbers that runs onto a second page
            DataTable dt = new DataTable();
            dt.Columns.Add("Item");
            dt.Columns.Add("Description");
            dt.Columns.Add("Quantity", typeof(int));
            dt.Columns.Add("Amount", typeof(decimal));
            for (int i = 1; i <= 45; i++)
            {
                // Every fifth row (i = 5, 10, … 45) gets the long description, nine rows in all,
                // and Amount is i × 1.25, so row 45 holds 56.25.
                dt.Rows.Add("Item " + i, i % 5 == 0 ? "A longer description that wraps inside its column of the report" : "Part", i, i * 1.25m);
            }
            dt.Rows[2]["Amount"] = DBNull.Value; // an empty amount

            // a logo drawn in code
            Bitmap imLogo = new Bitmap(150, 75);
            using (Graphics g = Graphics.FromImage(imLogo))
            {
                g.Clear(Color.SteelBlue);
                g.DrawString("LOGO", new Font("Arial", 20, FontStyle.Bold), Brushes.White, 30, 20);
            }

            ReportClass report = new ReportClass();
            report.ReportSource = dt;
            report.ReportHasLogo = true;
            report.ReportLogo = imLogo;
            report.HasTitle = true;
            report.ReportTitle = "Parts Report";
            report.HeaderBackgroundColor = Brushes.LightGray;
            report.HeaderFontColor = Brushes.DarkBlue;
            report.HideGrid = false;
            report.ReportShowTotals = true;
            report.NumericAlignment = StringAlignment.Far;
            // All settings above are assigned before this call so that this print uses them.
            report.ReportPrintDocument.Print(); // to the default printer
            // The printer name is read from the print document's own settings, so it names the
            // printer the job went to; the folder path is only text in the message, and nothing
            // here writes a file.
            Console.WriteLine("Printed to " + report.ReportPrintDocument.PrinterSettings.PrinterName + "; the PDF queue writes it into " + Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/PDF");
        }
    }
}
