/*
 * Runs the Silverlight page end to end on Windows Forms against a data service started in this
 * process, checking paging, sorting, filtering and error reporting. The static constructor starts
 * the service once, and each test's constructor opens a new form and waits for the first page.
 * Every check polls through Expect, which pumps the message loop so that dispatched callbacks and
 * grid updates finish before the assertion.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SilverlightGridServerPagingSortingAndFiltering;
using Xunit;

namespace Tests
{
    public class PageTests
    {
        const string First = "ALFKI ANATR ANTON AROUT BERGS BLAUS BLONP BOLID BONAP BOTTM";
        readonly Page page;
        readonly DataGridView grid;

        /// <summary>
        /// Runs once for all tests; the one-second sleep gives the listener time to start before
        /// the first page asks for data.
        /// </summary>
        static PageTests()
        {
            new Thread(() => WebDataService1.Program.Main(new[] { "http://localhost:8089/" })) { IsBackground = true }.Start();
            Thread.Sleep(1000);
        }

        public PageTests()
        {
            // Each test gets a fresh form and page, and waits until the first ten customers and a
            // scroll maximum of 14 are shown.
            System.Windows.Application.Start(typeof(Page).Assembly.Location, "http://localhost:8089/").Show();
            page = (Page)System.Windows.Application.Current.RootVisual;
            grid = (DataGridView)page.RadGridView1.Control;
            Expect(First, 14);
        }

        static void Expect(object expected, Func<object> actual)
        {
            // Polls at least five times, then until the value matches or 100 tries (about five
            // seconds) have passed; DoEvents pumps the message loop so dispatched callbacks and
            // grid updates can run on this thread.
            for (int i = 0; i < 100 && (i < 5 || !expected.Equals(actual())); i++)
            {
                Thread.Sleep(50);
                Application.DoEvents();
            }
            Assert.Equal(expected, actual());
        }

        void Expect(string ids, double maximum)
        {
            Expect(ids, () => string.Join(" ", grid.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[0].Value)));
            Expect(maximum, () => page.ScrollBar1.Maximum);
        }

        void ClickFilter(string text)
        {
            page.TextBox1.Text = text;
            ((Button)page.Button1.Control).PerformClick();
        }

        [Fact]
        public void Open()
        {
            Assert.Equal("CompanyName", page.ComboBox2.SelectedItem);
            Assert.Equal("Contains", page.ComboBox1.SelectedItem);
        }

        [Fact]
        public void Page()
        {
            page.ScrollBar1.Value = 10;
            Expect("BSBEV CACTU CENTC CHOPS COMMI", 14);
        }

        [Fact]
        public void Sort()
        {
            ClickFilter("");
            Expect(First, 14);
            string[] seconds = { "CHOPS", "BLONP", "ANATR" };
            for (int i = 1; i < 4; i++)
            {
                // Calls the grid's protected header-click handler for column 5 with row -1, which
                // acts as a header click; clicks one to three give the glyphs Ascending,
                // Descending and None, matching i % 3 = 1, 2, 0.
                typeof(DataGridView).GetMethod("OnColumnHeaderMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(grid, new[] { new DataGridViewCellMouseEventArgs(5, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                Expect(seconds[i - 1], () => grid.Rows[1].Cells[0].Value);
                Expect((SortOrder)(i % 3), () => grid.Columns[5].HeaderCell.SortGlyphDirection);
            }
        }

        [Theory]
        [InlineData(1, 0, "on", "ANTON BLONP BONAP")]
        [InlineData(5, 1, "London", "AROUT BSBEV")]
        [InlineData(5, 2, "S", "BLONP BOTTM COMMI")]
        [InlineData(5, 3, "C", "ALFKI CACTU CHOPS")]
        public void Filter(int column, int function, string text, string ids)
        {
            page.ComboBox2.SelectedIndex = column;
            page.ComboBox1.SelectedIndex = function;
            ClickFilter(text);
            // The expected scroll maximum is one less than the number of matching IDs, so three
            // matches give 2.
            Expect(ids, ids.Split(' ').Length - 1);
            ClickFilter("");
            Expect(First, 14);
        }

        [Fact]
        public void ErrorReport()
        {
            StringWriter error = new StringWriter();
            Console.SetError(error);
            page.Dispatcher.BeginInvoke(() => ClickFilter("\\"));
            Expect(true, () => error.ToString().Contains("Unhandled Error in Silverlight 2 Application"));
        }
    }
}
