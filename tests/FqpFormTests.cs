/*
 * UI tests for the fqp main form: each test shows a fresh form, reaches its grids, command box and
 * buttons by field name, enters values as a user would and checks the command built, rejected
 * cells, the Get and Send buttons and any message box. The expected strings fix the command
 * syntax: uppercasing, zero-padded days, carrier placement, wrapping at 80 characters and the
 * 240-character limit.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using FQP;
using Xunit;

namespace Tests
{
    public class FqpFormTests : IDisposable
    {
        const string errorMsg = "ERROR - one or more errors detected in active segments data";
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own form and Dispose
        /// closes it.
        /// </summary>
        readonly fqp form = new fqp();
        readonly DataGridView itinerary, options;
        readonly TextBox command;

        public FqpFormTests()
        {
            form.Show();
            // Messages are pumped once so whatever the form does on showing has finished before
            // its fields are read.
            Application.DoEvents();
            itinerary = Ui.Field<DataGridView>(form, "itineraryGridView");
            options = Ui.Field<DataGridView>(form, "optionsGridView");
            command = Ui.Field<TextBox>(form, "fqpTextBox");
        }

        public void Dispose()
        {
            form.Dispose();
        }

        Button Button(string name)
        {
            return Ui.Field<Button>(form, name);
        }

        // As a user does: the cell becomes current, then its editor gets the value; a check box is
        // clicked, and a pick from a list commits the value.
        static void Type(DataGridView grid, int row, string column, object value)
        {
            DataGridViewCell cell = grid[column, row];
            if (cell is DataGridViewComboBoxCell)
            {
                cell.Value = value;
                return;
            }
            grid.CurrentCell = cell;
            if (cell is DataGridViewCheckBoxCell)
            {
                ((IDataGridViewEditingCell)cell).EditingCellFormattedValue = value;
                grid.NotifyCurrentCellDirty(true);
                return;
            }
            // BeginEdit(false) opens the editor without selecting its text and EndEdit commits it,
            // which lets the form reformat the value, as "5mar" coming back as "05MAR" shows.
            grid.BeginEdit(false);
            grid.EditingControl.Text = (string)value;
            grid.EndEdit();
        }

        void Segment(int row, string origin, string destination, string carrier = null, string cls = null, string date = null, string fareBasis = null)
        {
            Type(itinerary, row, "Origin", origin);
            Type(itinerary, row, "Destination", destination);
            if (carrier != null) Type(itinerary, row, "Carrier", carrier);
            if (cls != null) Type(itinerary, row, "Class", cls);
            if (date != null) Type(itinerary, row, "Date", date);
            if (fareBasis != null) Type(itinerary, row, "FareBasis", fareBasis);
        }

        void AssertCommandEnabled(bool enabled)
        {
            Assert.Equal(enabled, Button("getButton").Enabled);
            Assert.Equal(enabled, Button("sendButton").Enabled);
        }

        [Fact]
        public void Start_OpensWindowWithVersionAndGrids()
        {
            Assert.Equal(" Contoso FQP Assistant v. " + System.Reflection.Assembly.GetEntryAssembly().GetName().Version, form.Text);
            Assert.Equal(16, itinerary.Rows.Count);
            Assert.Equal(1, options.Rows.Count);
            Assert.Equal("", command.Text);
            AssertCommandEnabled(false);
        }

        [Fact]
        public void Itinerary_BuildsCommand_OneCarrierAtEnd_DayGetsLeadingZero()
        {
            Segment(0, "prg", "jfk", "af", "y", "5mar");

            Assert.Equal("05MAR", itinerary["Date", 0].Value);
            // Input is uppercased; with one carrier, +AF goes after the last destination, and date
            // and class attach to the origin as PRG05MAR.Y.
            Assert.Equal("FQPPRG05MAR.YJFK+AF", command.Text);
            AssertCommandEnabled(true);
        }

        [Fact]
        public void Itinerary_SurfaceSegment_CarriersPerSegment_CommonFareBasisAtEnd()
        {
            Segment(0, "prg", "fra", "lh", fareBasis: "yow");
            Type(itinerary, 0, "Stopover", "x");
            Segment(1, "cdg", "jfk", "af", fareBasis: "yow");
            Type(itinerary, 1, "Break", "NB");

            // With two carriers each segment carries its own, followed by stopover X or break NB;
            // FRA to CDG is not flown, which shows as the double dash; a fare basis shared by both
            // rows moves to the end as /@YOW.
            Assert.Equal("FQPPRG+LHX-FRA--CDG+AFNB-JFK/@YOW", command.Text);
        }

        [Fact]
        public void LongCommand_WrapsAt80_AndOver240IsError()
        {
            // Each row adds 21 characters, e.g. AAA05MAR+AF.Y@YOWFR0@, to the 3 of FQP plus the
            // last destination: four rows make 90, shown as lines of 80 and 10, and twelve make
            // 258, past 240.
            for (int i = 0; i < 12; i++)
            {
                Segment(i, new string((char)('A' + i), 3), new string((char)('B' + i), 3), i % 2 == 0 ? "AF" : "LH", "Y", "05MAR", "YOWFR" + i);
                if (i != 3) continue;
                Assert.Equal("FQPAAA05MAR+AF.Y@YOWFR0@BBB05MAR+LH.Y@YOWFR1@CCC05MAR+AF.Y@YOWFR2@DDD05MAR+LH.Y@", command.Lines[0]);
                Assert.Equal("YOWFR3@EEE", command.Lines[1]);
                AssertCommandEnabled(true);
            }
            Assert.Equal("ERROR - Command line exceeds 240 characters", command.Text);
            AssertCommandEnabled(false);
        }

        [Theory]
        [InlineData("itineraryGridView", "Origin", "P1G")]
        [InlineData("itineraryGridView", "Destination", "JF")]
        [InlineData("itineraryGridView", "Carrier", "12")]
        [InlineData("itineraryGridView", "Class", "1")]
        [InlineData("itineraryGridView", "Date", "32MAX")]
        [InlineData("itineraryGridView", "Stopover", "Y")]
        [InlineData("optionsGridView", "PoS", "P1")]
        [InlineData("optionsGridView", "ValidatingCarrier", "12")]
        [InlineData("optionsGridView", "TicketingDate", "5XYZ")]
        public void WrongCell_IsColouredAndShowsError(string grid, string column, string value)
        {
            // Each case starts from a valid segment and puts one invalid value in one cell, such
            // as a digit in an airport code, day 32 or an unknown month.
            Segment(0, "prg", "jfk", "af");
            DataGridView cells = Ui.Field<DataGridView>(form, grid);
            Type(cells, 0, column, value);

            Assert.Equal(Color.PeachPuff, cells[column, 0].Style.BackColor);
            Assert.Equal(errorMsg, command.Text);
            AssertCommandEnabled(false);
        }

        [Fact]
        public void FareOptions_AreAddedToCommand()
        {
            Segment(0, "prg", "jfk", "af");
            Type(options, 0, "AccountCode", "acc1");
            Type(options, 0, "PoS", "prg");
            Type(options, 0, "PTC", "adt");
            Type(options, 0, "ValidatingCarrier", "af");
            Type(options, 0, "PrivateOnly", true);
            Type(options, 0, "PublishedOnly", true);
            Type(options, 0, "TicketingDate", "5mar");

            // Options follow the itinerary in a fixed order: account code joined with point of
            // sale, passenger type, validating carrier, the two check boxes as /:P and /:N, then
            // .T with the zero-padded ticketing date.
            Assert.Equal("FQPPRGJFK+AF/-ACC1.PRG/*ADT/CAF/:P/:N.T05MAR", command.Text);
        }

        [Fact]
        public void CopyButtons_FillEmptyCellsBelowFilledOnes()
        {
            Segment(0, "prg", "fra", "af", "y", "05mar", "yow");
            Segment(1, "fra", "cdg");
            Segment(2, "cdg", "jfk", "lh");

            Button("carrierButton").PerformClick();
            // Each filled carrier is copied into the empty cells below it down to the last
            // segment, so row 1 gets AF, row 2 keeps LH and row 3, with no segment, stays empty;
            // other columns are untouched.
            Assert.Equal(new[] { "AF", "AF", "LH", null }, itinerary.Rows.Cast<DataGridViewRow>().Take(4).Select(r => r.Cells["Carrier"].Value as string));
            Assert.Null(itinerary["Class", 1].Value);

            Button("allButton").PerformClick();
            // The all button does this for every column, so class Y, date 05MAR and fare basis YOW
            // reach rows 1 and 2, and the now shared fare basis moves to the end.
            Assert.Equal("FQPPRG05MAR+AF.YFRA05MAR+AF.YCDG05MAR+LH.YJFK/@YOW", command.Text);
        }

        [Fact]
        public void Clear_ResetsFormAndShowsBanner()
        {
            var banner = Ui.Field<BannerControl>(form, "banner");
            Segment(0, "prg", "jfk", "af");
            Type(options, 0, "PTC", "adt");
            Assert.False(banner.Visible);

            Button("clearButton").PerformClick();

            Assert.Equal("", command.Text);
            Assert.Null(itinerary["Destination", 0].Value);
            Assert.Null(options["PTC", 0].Value);
            Assert.Equal(itinerary["Origin", 0], itinerary.CurrentCell);
            Assert.True(banner.Visible);
            AssertCommandEnabled(false);
        }

        [Fact]
        public void SendFqp_WithoutGalileoDesktop_PutsCommandOnClipboardAndSaysSo()
        {
            Segment(0, "prg", "jfk", "af");

            var boxes = Ui.Boxes(() => Button("sendButton").PerformClick());

            Assert.Equal("Galileo Desktop not running\nFQP command has been placed on Clipboard", boxes.Single());
            Assert.Equal("FQPPRGJFK+AF", Clipboard.GetText());
        }

        [Fact]
        public void GetFqp_ShowsGalileoReplyInNumberedWindows()
        {
            // fqpCounter is static and persists across tests, so numbering is checked from its
            // value at the start.
            int number = fqp.fqpCounter;
            Segment(0, "prg", "jfk", "af");
            Button("getButton").PerformClick();
            Type(options, 0, "PTC", "adt");
            Button("getButton").PerformClick();

            // The reply windows stay open after each click, so they are collected from
            // Application.OpenForms and disposed in finally even when an assertion fails.
            var replies = Application.OpenForms.OfType<GetFqp>().ToList();
            try
            {
                Assert.Equal(new[] { "FQP reply " + number, "FQP reply " + (number + 1) }, replies.Select(r => r.Text));
                var fares = Ui.Field<TextBox>(replies[0], "replyBox").Lines;
                Assert.Equal(">FQPCDGJFK+AF.PRG", fares[0]);
                Assert.Equal("01 PFFW            232683          ADT             INCL TAX", fares[2]);
                Assert.Equal(">FQPPRGJFK+DL", Ui.Field<TextBox>(replies[1], "replyBox").Lines[0]);
                Assert.Equal(number + 2, fqp.fqpCounter);
            }
            finally
            {
                replies.ForEach(r => r.Dispose());
            }
        }

        [Fact]
        public void UserGuide_ByAltB_OpensGuideOrSaysItIsNotAvailable()
        {
            // OnKeyDown is protected, so Alt+B is delivered by reflection; the expected box says
            // the guide is not available.
            var boxes = Ui.Boxes(() => Ui.Invoke(form, "OnKeyDown", new KeyEventArgs(Keys.Alt | Keys.B)));

            Assert.Equal("User Guide is not available\n\nEnsure that you have installed the latest version of Fare Builder", boxes.Single());
        }

        /// <summary>
        /// Delivers a key press to OnKeyPress with active focused and returns the character the
        /// handler leaves in KeyChar, or null when it marks the key handled.
        /// </summary>
        char? Press(Control active, char key)
        {
            form.ActiveControl = active;
            var e = new KeyPressEventArgs(key);
            Ui.Invoke(form, "OnKeyPress", e);
            return e.Handled ? (char?)null : e.KeyChar;
        }

        [Fact]
        public void Keyboard_LetsOnlyLettersAndDigitsOutsideCommandBox_CzechTopRowGivesDigits()
        {
            Assert.Equal('a', Press(itinerary, 'a'));
            Assert.Equal('7', Press(itinerary, '7'));
            Assert.Null(Press(itinerary, '-'));
            Assert.Equal('-', Press(command, '-'));

            // Puts a Czech layout, built through InputLanguage's non-public constructor, into its
            // cached current_input field so the form sees cs-CZ; finally clears the field so later
            // tests read the real layout again.
            Ui.Static(typeof(InputLanguage), "current_input", Activator.CreateInstance(typeof(InputLanguage), Ui.Any, null, new object[] { IntPtr.Zero, new CultureInfo("cs-CZ"), "Czech" }, null));
            try
            {
                // On this layout ě becomes 2 and é becomes 0, while ů is swallowed.
                Assert.Equal('2', Press(itinerary, 'ě'));
                Assert.Equal('0', Press(itinerary, 'é'));
                Assert.Null(Press(itinerary, 'ů'));
            }
            finally
            {
                Ui.Static(typeof(InputLanguage), "current_input", null);
            }
        }

        [Fact]
        public void ExitButtonAndEscape_EndTheProgram()
        {
            Button("exitButton").PerformClick();
            Assert.True(form.IsDisposed);

            using (var other = new fqp())
            {
                other.Show();
                // The first form is already disposed, so Escape goes to a second one through
                // ProcessDialogKey, which is protected.
                Ui.Invoke(other, "ProcessDialogKey", Keys.Escape);
                Assert.True(other.IsDisposed);
            }
        }
    }
}
