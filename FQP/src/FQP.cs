/*
 * Builds a command line beginning with FQP from a grid of up to 16 itinerary segments and a
 * one-row grid of fare options, and hands it to another running application or to a GetFqp window.
 * Each cell edit is normalised and validated by checkItinerary or checkOptions, which colour bad
 * cells with errorBack. processFqp then calls getFqp to rebuild the command, wraps it into the
 * text box, and enables sending only when the text begins with FQP. getFqp treats
 * errorBack-coloured cells as errors, so cell colour is the state shared between validation and
 * command building. Send copies the command to the clipboard and pastes it into a window found by
 * process name with SendKeys. The static flags formBuild and waitCursorLocked mute the cell-enter
 * handler during initForm and hold the wait cursor during sends.
 */
namespace FQP
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;

    /// <summary>
    /// The program's single form: InitializeComponent wires its grids, buttons and text box to the
    /// handlers below, and initForm rebuilds the grid rows whenever the form is created or cleared.
    /// </summary>
    public class fqp : Form
    {
        //Declare external functions
        private const int SW_RESTORE = 9;
        /// <summary>
        /// Win32 calls used only by sendToDesktop: IsIconic tests whether the found window is
        /// minimized, ShowWindow with SW_RESTORE restores it, and SetForegroundWindow brings it to
        /// the front before keys are sent.
        /// </summary>
        [DllImport("user32.dll")] static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")] static extern int SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]static extern bool IsIconic(IntPtr hWnd);
        /// <summary>
        /// Opened through the shell by guideButton_Click, which Alt+B also triggers.
        /// </summary>
        const string userGuideUrl = "https://fqpguide.example/";

        //Declare class variables
        private static bool formBuild = false;
        /// <summary>
        /// Starts at 1 and is increased by one after each issueFqp call.
        /// </summary>
        public static int fqpCounter = 1;
        /// <summary>
        /// While true, fqp_CursorChanged forces the wait cursor back whenever the form cursor
        /// changes; the button handlers set it after showing the wait cursor and clear it before
        /// restoring the default one.
        /// </summary>
        public static bool waitCursorLocked = false;
        public  const string bannerUrl = "https://banner.example/fqp/banner/fqp-banner.html";


        //Declare color variables
        private static Color headerBack = Color.LightSteelBlue;
        /// <summary>
        /// Used as both the normal and the selection background, so selected itinerary cells look
        /// the same as unselected ones; checkItinerary and checkOptions reset valid cells to it.
        /// </summary>
        private static Color cellBack = Color.LightYellow;
        private static Color cellFore = Color.Black;
        private static Color selectionBack = Color.Lavender;
        /// <summary>
        /// Doubles as the error marker: getFqp treats any cell whose style background equals this
        /// colour as invalid, so it must stay distinct from cellBack and headerBack.
        /// </summary>
        private static Color errorBack = Color.PeachPuff;
        private static Color errorFore = Color.OrangeRed;

        #region "Define constants"
        // declare constants
        private const int segments = 16;
        /// <summary>
        /// processFqp inserts a line break after every 80 characters of the command shown in the
        /// text box.
        /// </summary>
        private const int wrapText = 80;
        /// <summary>
        /// getFqp compares only after every part is appended, so a 241-character command is
        /// replaced entirely by an error message rather than truncated.
        /// </summary>
        private const int maxLen = 240;  //Maximum permissible length of FQP command line
        /// <summary>
        /// Starts with ERROR, which is how processFqp tells an error result from a command.
        /// </summary>
        private const string errorMsg = "ERROR - one or more errors detected in active segments data";
        #endregion

        #region "Windows Form Designer generated code"
        /// <summary>
        /// Owns the tool tips and is released in Dispose.
        /// </summary>
        private IContainer components;
        private DataGridView itineraryGridView;
        private Button clearButton;
        private Label label1;
        private Label label2;
        private Button sendButton;
        private Button exitButton;
        private TextBox fqpTextBox;
        private Label label3;
        private DataGridView optionsGridView;
        private Button carrierButton;
        private Button fareButton;
        private ToolTip toolTips;
        private Label alertLabel;
        private Button getButton;
        private Button dateButton;
        private Button classButton;
        private Button allButton;
        private Button guideButton;
        private Label guideLabel;
        private DataGridViewTextBoxColumn Segment;
        private DataGridViewTextBoxColumn Origin;
        private DataGridViewTextBoxColumn Destination;
        private DataGridViewTextBoxColumn Carrier;
        private DataGridViewTextBoxColumn Class;
        private DataGridViewTextBoxColumn Date;
        private DataGridViewTextBoxColumn Stopover;
        /// <summary>
        /// A combo column whose per-row choices of blank, NB and MB are assigned in initForm; a
        /// chosen value is written into the command followed by a dash.
        /// </summary>
        private DataGridViewComboBoxColumn Break;
        private DataGridViewTextBoxColumn FareBasis;
        private DataGridViewTextBoxColumn PoS;
        private DataGridViewTextBoxColumn PTC;
        private DataGridViewTextBoxColumn ValidatingCarrier;
        private DataGridViewTextBoxColumn TicketingDate;
        private DataGridViewTextBoxColumn AccountCode;
        private DataGridViewCheckBoxColumn PrivateOnly;
        private DataGridViewCheckBoxColumn PublishedOnly;
        /// <summary>
        /// Has the same location and size as fqpTextBox and covers it; processFqp hides it once a
        /// command exists and shows it again when the command is empty.
        /// </summary>
        private BannerControl banner;

        /// <summary>
        /// InitializeComponent must run first because initForm fills the grids and sets properties
        /// on the controls it creates.
        /// </summary>
        public fqp()
        {
            //
            //Required for Windows Fprm Designer support
            //
            InitializeComponent();

            initForm();
        }

        /// <summary>
        /// Releases the components container, which holds the tool tips, before the base form
        /// disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: fixed sizes and positions, column input limits such as 3 characters for
        /// cities and 8 for fare basis, and the event wiring; AcceptButton makes Enter click Get
        /// FQP and CancelButton makes Escape click Exit.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            DataGridViewCellStyle itineraryHeaderStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle itineraryCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle itineraryRowsStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle optionsHeaderStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle optionsCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle optionsRowsStyle = new DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(fqp));
            this.itineraryGridView = new DataGridView();
            this.Segment = new DataGridViewTextBoxColumn();
            this.Origin = new DataGridViewTextBoxColumn();
            this.Destination = new DataGridViewTextBoxColumn();
            this.Carrier = new DataGridViewTextBoxColumn();
            this.Class = new DataGridViewTextBoxColumn();
            this.Date = new DataGridViewTextBoxColumn();
            this.Stopover = new DataGridViewTextBoxColumn();
            this.Break = new DataGridViewComboBoxColumn();
            this.FareBasis = new DataGridViewTextBoxColumn();
            this.clearButton = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.sendButton = new Button();
            this.exitButton = new Button();
            this.fqpTextBox = new TextBox();
            this.label3 = new Label();
            this.optionsGridView = new DataGridView();
            this.PoS = new DataGridViewTextBoxColumn();
            this.PTC = new DataGridViewTextBoxColumn();
            this.ValidatingCarrier = new DataGridViewTextBoxColumn();
            this.TicketingDate = new DataGridViewTextBoxColumn();
            this.AccountCode = new DataGridViewTextBoxColumn();
            this.PrivateOnly = new DataGridViewCheckBoxColumn();
            this.PublishedOnly = new DataGridViewCheckBoxColumn();
            this.carrierButton = new Button();
            this.fareButton = new Button();
            this.toolTips = new ToolTip(this.components);
            this.getButton = new Button();
            this.dateButton = new Button();
            this.classButton = new Button();
            this.allButton = new Button();
            this.guideButton = new Button();
            this.alertLabel = new Label();
            this.guideLabel = new Label();
            this.banner = new BannerControl();
            ((ISupportInitialize)this.itineraryGridView).BeginInit();
            ((ISupportInitialize)this.optionsGridView).BeginInit();
            this.SuspendLayout();
            //
            // itineraryGridView
            //
            this.itineraryGridView.AllowUserToAddRows = false;
            this.itineraryGridView.AllowUserToDeleteRows = false;
            this.itineraryGridView.AllowUserToResizeColumns = false;
            this.itineraryGridView.AllowUserToResizeRows = false;
            this.itineraryGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.itineraryGridView.BorderStyle = BorderStyle.Fixed3D;
            this.itineraryGridView.CellBorderStyle = DataGridViewCellBorderStyle.Raised;
            itineraryHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            itineraryHeaderStyle.Font = new Font("Arial", 7.8F, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            itineraryHeaderStyle.ForeColor = SystemColors.WindowText;
            itineraryHeaderStyle.SelectionBackColor = SystemColors.Highlight;
            itineraryHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
            itineraryHeaderStyle.WrapMode = DataGridViewTriState.True;
            this.itineraryGridView.ColumnHeadersDefaultCellStyle = itineraryHeaderStyle;
            this.itineraryGridView.ColumnHeadersHeight = 40;
            this.itineraryGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.itineraryGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.Segment,
                this.Origin,
                this.Destination,
                this.Carrier,
                this.Class,
                this.Date,
                this.Stopover,
                this.Break,
                this.FareBasis});
            itineraryCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            itineraryCellStyle.BackColor = SystemColors.Window;
            itineraryCellStyle.Font = new Font("Courier New", 10.8F, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
            itineraryCellStyle.ForeColor = Color.Black;
            itineraryCellStyle.NullValue = null;
            itineraryCellStyle.SelectionBackColor = SystemColors.Highlight;
            itineraryCellStyle.SelectionForeColor = SystemColors.HighlightText;
            itineraryCellStyle.WrapMode = DataGridViewTriState.False;
            this.itineraryGridView.DefaultCellStyle = itineraryCellStyle;
            this.itineraryGridView.EditMode = DataGridViewEditMode.EditOnEnter;
            this.itineraryGridView.Location = new Point(10, 286);
            this.itineraryGridView.Name = "itineraryGridView";
            this.itineraryGridView.RowHeadersVisible = false;
            this.itineraryGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            itineraryRowsStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            itineraryRowsStyle.Font = new Font("Courier New", 10.8F, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
            itineraryRowsStyle.ForeColor = SystemColors.ControlText;
            itineraryRowsStyle.NullValue = null;
            itineraryRowsStyle.SelectionBackColor = SystemColors.Highlight;
            itineraryRowsStyle.SelectionForeColor = SystemColors.HighlightText;
            itineraryRowsStyle.WrapMode = DataGridViewTriState.False;
            this.itineraryGridView.RowsDefaultCellStyle = itineraryRowsStyle;
            this.itineraryGridView.RowTemplate.Height = 30;
            this.itineraryGridView.ScrollBars = ScrollBars.Vertical;
            this.itineraryGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.itineraryGridView.Size = new Size(649, 274);
            this.itineraryGridView.TabIndex = 2;
            this.itineraryGridView.CellEnter += new DataGridViewCellEventHandler(this.itineraryGridView_CellEnter);
            this.itineraryGridView.CellValueChanged += new DataGridViewCellEventHandler(this.itineraryGridView_CellValueChanged);
            this.itineraryGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.itineraryGridView_EditingControlShowing);
            //
            // Segment
            //
            this.Segment.AutoSizeMode = DataGridViewAutoSizeColumnMode.ColumnHeader;
            this.Segment.HeaderText = "No";
            this.Segment.Name = "Segment";
            this.Segment.ReadOnly = true;
            this.Segment.Resizable = DataGridViewTriState.False;
            this.Segment.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Segment.Width = 26;
            //
            // Origin
            //
            this.Origin.FillWeight = 29.10381F;
            this.Origin.HeaderText = "Origin";
            this.Origin.MaxInputLength = 3;
            this.Origin.Name = "Origin";
            this.Origin.Resizable = DataGridViewTriState.False;
            this.Origin.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // Destination
            //
            this.Destination.FillWeight = 29.10381F;
            this.Destination.HeaderText = "Destination";
            this.Destination.MaxInputLength = 3;
            this.Destination.Name = "Destination";
            this.Destination.Resizable = DataGridViewTriState.False;
            this.Destination.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // Carrier
            //
            this.Carrier.FillWeight = 29.10381F;
            this.Carrier.HeaderText = "Carrier";
            this.Carrier.MaxInputLength = 2;
            this.Carrier.Name = "Carrier";
            this.Carrier.Resizable = DataGridViewTriState.False;
            this.Carrier.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // Class
            //
            this.Class.FillWeight = 29.10381F;
            this.Class.HeaderText = "Class";
            this.Class.MaxInputLength = 1;
            this.Class.Name = "Class";
            this.Class.Resizable = DataGridViewTriState.False;
            this.Class.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // Date
            //
            this.Date.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.Date.FillWeight = 29.10381F;
            this.Date.HeaderText = "Date";
            this.Date.MaxInputLength = 7;
            this.Date.Name = "Date";
            this.Date.Resizable = DataGridViewTriState.False;
            this.Date.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Date.Width = 102;
            //
            // Stopover
            //
            this.Stopover.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.Stopover.FillWeight = 29.10381F;
            this.Stopover.HeaderText = "Stopover";
            this.Stopover.MaxInputLength = 1;
            this.Stopover.Name = "Stopover";
            this.Stopover.Resizable = DataGridViewTriState.False;
            this.Stopover.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Stopover.Width = 65;
            //
            // Break
            //
            this.Break.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.Break.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            this.Break.FillWeight = 29.10381F;
            this.Break.HeaderText = "Break";
            this.Break.MaxDropDownItems = 3;
            this.Break.Name = "Break";
            this.Break.Resizable = DataGridViewTriState.False;
            this.Break.Width = 65;
            //
            // FareBasis
            //
            this.FareBasis.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            this.FareBasis.FillWeight = 29.10381F;
            this.FareBasis.HeaderText = "Fare Basis";
            this.FareBasis.MaxInputLength = 8;
            this.FareBasis.Name = "FareBasis";
            this.FareBasis.Resizable = DataGridViewTriState.False;
            this.FareBasis.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.FareBasis.Width = 111;
            //
            // clearButton
            //
            this.clearButton.AutoSize = true;
            this.clearButton.Cursor = Cursors.Hand;
            this.clearButton.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            this.clearButton.Location = new Point(671, 495);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new Size(78, 27);
            this.clearButton.TabIndex = 11;
            this.clearButton.Text = "Clea&r";
            this.toolTips.SetToolTip(this.clearButton, "Delete all input data");
            this.clearButton.UseVisualStyleBackColor = true;
            this.clearButton.Click += new EventHandler(this.clearButton_Click);
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Location = new Point(10, 270);
            this.label1.Name = "label1";
            this.label1.Size = new Size(77, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "&Itinerary details";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Location = new Point(10, 569);
            this.label2.Name = "label2";
            this.label2.Size = new Size(65, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Fare &options";
            //
            // sendButton
            //
            this.sendButton.Cursor = Cursors.Hand;
            this.sendButton.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            this.sendButton.Location = new Point(671, 321);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new Size(78, 27);
            this.sendButton.TabIndex = 8;
            this.sendButton.Text = "&Send FQP";
            this.toolTips.SetToolTip(this.sendButton, "Send FQP command to the Desktop");
            this.sendButton.UseVisualStyleBackColor = true;
            this.sendButton.Click += new EventHandler(this.sendButton_Click);
            //
            // exitButton
            //
            this.exitButton.Cursor = Cursors.Hand;
            this.exitButton.DialogResult = DialogResult.Cancel;
            this.exitButton.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            this.exitButton.Location = new Point(671, 531);
            this.exitButton.Name = "exitButton";
            this.exitButton.Size = new Size(78, 27);
            this.exitButton.TabIndex = 9;
            this.exitButton.Text = "E&xit";
            this.toolTips.SetToolTip(this.exitButton, "Leave FQP application");
            this.exitButton.UseVisualStyleBackColor = true;
            this.exitButton.Click += new EventHandler(this.exitButton_Click);
            //
            // fqpTextBox
            //
            this.fqpTextBox.CharacterCasing = CharacterCasing.Upper;
            this.fqpTextBox.Font = new Font("Courier New", 10.8F, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
            this.fqpTextBox.Location = new Point(10, 22);
            this.fqpTextBox.Margin = new Padding(3, 5, 3, 5);
            this.fqpTextBox.MinimumSize = new Size(4, 25);
            this.fqpTextBox.Multiline = true;
            this.fqpTextBox.Name = "fqpTextBox";
            this.fqpTextBox.Size = new Size(740, 240);
            this.fqpTextBox.TabIndex = 6;
            this.toolTips.SetToolTip(this.fqpTextBox, "Review or edit FQP command");
            //
            // label3
            //
            this.label3.AutoSize = true;
            this.label3.Location = new Point(10, 6);
            this.label3.Name = "label3";
            this.label3.Size = new Size(77, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "F&QP command";
            //
            // optionsGridView
            //
            this.optionsGridView.AllowUserToAddRows = false;
            this.optionsGridView.AllowUserToDeleteRows = false;
            this.optionsGridView.AllowUserToResizeColumns = false;
            this.optionsGridView.AllowUserToResizeRows = false;
            this.optionsGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.optionsGridView.BorderStyle = BorderStyle.Fixed3D;
            this.optionsGridView.CellBorderStyle = DataGridViewCellBorderStyle.Raised;
            optionsHeaderStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            optionsHeaderStyle.BackColor = SystemColors.Control;
            optionsHeaderStyle.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            optionsHeaderStyle.ForeColor = SystemColors.WindowText;
            optionsHeaderStyle.SelectionBackColor = SystemColors.Highlight;
            optionsHeaderStyle.SelectionForeColor = SystemColors.HighlightText;
            optionsHeaderStyle.WrapMode = DataGridViewTriState.True;
            this.optionsGridView.ColumnHeadersDefaultCellStyle = optionsHeaderStyle;
            this.optionsGridView.ColumnHeadersHeight = 20;
            this.optionsGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.optionsGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.PoS,
                this.PTC,
                this.ValidatingCarrier,
                this.TicketingDate,
                this.AccountCode,
                this.PrivateOnly,
                this.PublishedOnly});
            optionsCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            optionsCellStyle.BackColor = SystemColors.Window;
            optionsCellStyle.Font = new Font("Courier New", 10.8F, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
            optionsCellStyle.ForeColor = Color.Black;
            optionsCellStyle.SelectionBackColor = SystemColors.Highlight;
            optionsCellStyle.SelectionForeColor = SystemColors.HighlightText;
            optionsCellStyle.WrapMode = DataGridViewTriState.False;
            this.optionsGridView.DefaultCellStyle = optionsCellStyle;
            this.optionsGridView.Location = new Point(10, 584);
            this.optionsGridView.Name = "optionsGridView";
            this.optionsGridView.RowHeadersVisible = false;
            this.optionsGridView.RowHeadersWidth = 55;
            optionsRowsStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            optionsRowsStyle.Font = new Font("Courier New", 10.8F, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
            this.optionsGridView.RowsDefaultCellStyle = optionsRowsStyle;
            this.optionsGridView.RowTemplate.Height = 30;
            this.optionsGridView.ScrollBars = ScrollBars.None;
            this.optionsGridView.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.optionsGridView.Size = new Size(739, 73);
            this.optionsGridView.TabIndex = 4;
            this.optionsGridView.CellEnter += new DataGridViewCellEventHandler(this.optionsGridView_CellEnter);
            this.optionsGridView.CellLeave += new DataGridViewCellEventHandler(this.optionsGridView_CellLeave);
            this.optionsGridView.CellValueChanged += new DataGridViewCellEventHandler(this.optionsGridView_CellValueChanged);
            this.optionsGridView.CurrentCellDirtyStateChanged += new EventHandler(this.optionsGridView_CurrentCellDirtyStateChanged);
            this.optionsGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.optionsGridView_EditingControlShowing);
            this.optionsGridView.KeyDown += new KeyEventHandler(this.optionsGridView_KeyDown);
            //
            // PoS
            //
            this.PoS.HeaderText = "Point of Sale/TKT";
            this.PoS.MaxInputLength = 3;
            this.PoS.Name = "PoS";
            this.PoS.Resizable = DataGridViewTriState.False;
            this.PoS.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // PTC
            //
            this.PTC.HeaderText = "PTC - Discount Code";
            this.PTC.MaxInputLength = 5;
            this.PTC.Name = "PTC";
            this.PTC.Resizable = DataGridViewTriState.False;
            this.PTC.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // ValidatingCarrier
            //
            this.ValidatingCarrier.HeaderText = "Validating Carrier";
            this.ValidatingCarrier.MaxInputLength = 2;
            this.ValidatingCarrier.Name = "ValidatingCarrier";
            this.ValidatingCarrier.Resizable = DataGridViewTriState.False;
            this.ValidatingCarrier.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // TicketingDate
            //
            this.TicketingDate.HeaderText = "Ticketing Date";
            this.TicketingDate.MaxInputLength = 7;
            this.TicketingDate.Name = "TicketingDate";
            this.TicketingDate.Resizable = DataGridViewTriState.False;
            this.TicketingDate.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // AccountCode
            //
            this.AccountCode.HeaderText = "Account Code";
            this.AccountCode.MaxInputLength = 8;
            this.AccountCode.Name = "AccountCode";
            this.AccountCode.Resizable = DataGridViewTriState.False;
            this.AccountCode.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // PrivateOnly
            //
            this.PrivateOnly.FalseValue = "false";
            this.PrivateOnly.HeaderText = "Private Fares Only";
            this.PrivateOnly.Name = "PrivateOnly";
            this.PrivateOnly.Resizable = DataGridViewTriState.False;
            this.PrivateOnly.TrueValue = "true";
            //
            // PublishedOnly
            //
            this.PublishedOnly.HeaderText = "Published Fares Only";
            this.PublishedOnly.Name = "PublishedOnly";
            this.PublishedOnly.Resizable = DataGridViewTriState.False;
            //
            // carrierButton
            //
            this.carrierButton.AutoSize = true;
            this.carrierButton.Cursor = Cursors.Hand;
            this.carrierButton.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            this.carrierButton.Location = new Point(19, 521);
            this.carrierButton.Name = "carrierButton";
            this.carrierButton.Size = new Size(49, 27);
            this.carrierButton.TabIndex = 10;
            this.carrierButton.Text = "&Carrier";
            this.toolTips.SetToolTip(this.carrierButton, "Copy Carrier downwards to whole itinerary");
            this.carrierButton.UseVisualStyleBackColor = true;
            this.carrierButton.Click += new EventHandler(this.carrierButton_Click);
            //
            // fareButton
            //
            this.fareButton.AutoSize = true;
            this.fareButton.Cursor = Cursors.Hand;
            this.fareButton.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            this.fareButton.Location = new Point(226, 521);
            this.fareButton.Name = "fareButton";
            this.fareButton.Size = new Size(76, 27);
            this.fareButton.TabIndex = 13;
            this.fareButton.Text = "&Fare Basis";
            this.toolTips.SetToolTip(this.fareButton, "Leave Fare Basis blank or\r\nenter specific FB to each segment or\r\nSPCLS or NORMS to all segments.\r\n\r\nHit button to copy Fare Basis downwards to whole itinerary");
            this.fareButton.UseVisualStyleBackColor = true;
            this.fareButton.Click += new EventHandler(this.fareButton_Click);
            //
            // getButton
            //
            this.getButton.Cursor = Cursors.Hand;
            this.getButton.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            this.getButton.Location = new Point(671, 286);
            this.getButton.Name = "getButton";
            this.getButton.Size = new Size(78, 27);
            this.getButton.TabIndex = 7;
            this.getButton.Text = "&Get FQP";
            this.toolTips.SetToolTip(this.getButton, "Issue FQP command");
            this.getButton.UseVisualStyleBackColor = true;
            this.getButton.Click += new EventHandler(this.getButton_Click);
            //
            // dateButton
            //
            this.dateButton.AutoSize = true;
            this.dateButton.Cursor = Cursors.Hand;
            this.dateButton.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            this.dateButton.Location = new Point(158, 521);
            this.dateButton.Name = "dateButton";
            this.dateButton.Size = new Size(49, 27);
            this.dateButton.TabIndex = 12;
            this.dateButton.Text = "&Date";
            this.toolTips.SetToolTip(this.dateButton, "Copy Date downwards to whole itinerary");
            this.dateButton.UseVisualStyleBackColor = true;
            this.dateButton.Click += new EventHandler(this.dateButton_Click);
            //
            // classButton
            //
            this.classButton.AutoSize = true;
            this.classButton.Cursor = Cursors.Hand;
            this.classButton.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            this.classButton.Location = new Point(88, 521);
            this.classButton.Name = "classButton";
            this.classButton.Size = new Size(49, 27);
            this.classButton.TabIndex = 11;
            this.classButton.Text = "C&lass";
            this.toolTips.SetToolTip(this.classButton, "Copy Class downwards to whole itinerary");
            this.classButton.UseVisualStyleBackColor = true;
            this.classButton.Click += new EventHandler(this.classButton_Click);
            //
            // allButton
            //
            this.allButton.AutoSize = true;
            this.allButton.Cursor = Cursors.Hand;
            this.allButton.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            this.allButton.Location = new Point(671, 459);
            this.allButton.Name = "allButton";
            this.allButton.Size = new Size(78, 27);
            this.allButton.TabIndex = 10;
            this.allButton.Text = "Copy &All";
            this.toolTips.SetToolTip(this.allButton, "Copy Carrier, Class, Date and Fare Basis downwards to whole itinerary");
            this.allButton.UseVisualStyleBackColor = true;
            this.allButton.Click += new EventHandler(this.allButton_Click);
            //
            // guideButton
            //
            this.guideButton.AutoSize = true;
            this.guideButton.BackgroundImage = FQP.Properties.Resources.fqp;
            this.guideButton.BackgroundImageLayout = ImageLayout.Stretch;
            this.guideButton.Cursor = Cursors.Hand;
            this.guideButton.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            this.guideButton.Location = new Point(711, 414);
            this.guideButton.Name = "guideButton";
            this.guideButton.Size = new Size(36, 36);
            this.guideButton.TabIndex = 13;
            this.toolTips.SetToolTip(this.guideButton, "Displays FQP User Guide in the WEB browser");
            this.guideButton.UseVisualStyleBackColor = true;
            this.guideButton.Click += new EventHandler(this.guideButton_Click);
            //
            // alertLabel
            //
            this.alertLabel.AutoSize = true;
            this.alertLabel.BackColor = Color.Transparent;
            this.alertLabel.Font = new Font("Microsoft Sans Serif", 24F, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
            this.alertLabel.ForeColor = Color.Red;
            this.alertLabel.Location = new Point(98, 122);
            this.alertLabel.Name = "alertLabel";
            this.alertLabel.Size = new Size(570, 37);
            this.alertLabel.TabIndex = 0;
            this.alertLabel.Text = "Hit Ctrl-V and ENTER in Smartpoint!";
            this.alertLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.alertLabel.Visible = false;
            //
            // guideLabel
            //
            this.guideLabel.AutoSize = true;
            this.guideLabel.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            this.guideLabel.Location = new Point(670, 420);
            this.guideLabel.MaximumSize = new Size(40, 0);
            this.guideLabel.Name = "guideLabel";
            this.guideLabel.Size = new Size(35, 26);
            this.guideLabel.TabIndex = 12;
            this.guideLabel.Text = "User &Guide";
            //
            // banner
            //
            this.banner.BackColor = Color.Transparent;
            this.banner.Location = new Point(10, 22);
            this.banner.Name = "banner";
            this.banner.Size = new Size(740, 240);
            this.banner.TabIndex = 14;
            //
            // fqp
            //
            this.AcceptButton = this.getButton;
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.Gainsboro;
            this.CancelButton = this.exitButton;
            this.ClientSize = new Size(758, 664);
            this.Controls.Add(this.banner);
            this.Controls.Add(this.alertLabel);
            this.Controls.Add(this.guideLabel);
            this.Controls.Add(this.guideButton);
            this.Controls.Add(this.allButton);
            this.Controls.Add(this.dateButton);
            this.Controls.Add(this.fareButton);
            this.Controls.Add(this.classButton);
            this.Controls.Add(this.getButton);
            this.Controls.Add(this.carrierButton);
            this.Controls.Add(this.optionsGridView);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.fqpTextBox);
            this.Controls.Add(this.exitButton);
            this.Controls.Add(this.sendButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.itineraryGridView);
            this.DoubleBuffered = true;
            this.ForeColor = Color.Black;
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.Name = "fqp";
            this.Text = "FQP";
            this.Load += new EventHandler(this.fqp_Load);
            this.Shown += new EventHandler(this.fqp_Shown);
            this.CursorChanged += new EventHandler(this.fqp_CursorChanged);
            this.KeyDown += new KeyEventHandler(this.fqp_KeyDown);
            this.KeyPress += new KeyPressEventHandler(this.fqp_KeyPress);
            ((ISupportInitialize)this.itineraryGridView).EndInit();
            ((ISupportInitialize)this.optionsGridView).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        //Perfirm initial app checks when form load event is triggered
        private async void fqp_Load(object sender, EventArgs e)
        {
            // Passes this form to the update check and awaits it on load, so construction
            // completes without waiting for it.
            await VersionChecker.CheckForUpdateAsync(this);
        }

        //Script to build and initialize fqp form
        private void initForm()
        {
            // Also called by clearButton_Click, so every step here must fully reset state; layout
            // is suspended until the grids are rebuilt.
            this.SuspendLayout();

            //prepare form
            formBuild = true;
            // With formBuild set, itineraryGridView_CellEnter returns at once while rows are added
            // and selected below.
            fqpTextBox.Clear();
            fqpTextBox.BackColor = cellBack;
            // Both send buttons stay disabled until processFqp produces text starting with FQP.
            sendButton.Enabled = false;
            getButton.Enabled = false;

            //Set verion number on form
            String version = Assembly.GetEntryAssembly().GetName().Version.ToString();
            // The window title carries the entry assembly version.
            this.Text = " Contoso FQP Assistant v. " + version;
            // KeyPreview routes key events to fqp_KeyPress and fqp_KeyDown before the focused
            // control, which is how the character filter and the Alt+B shortcut apply across the
            // form.
            this.KeyPreview = true;

            // Configure label to show with overlay
            alertLabel.Parent = itineraryGridView;
            // Transparency is painted against the parent, so with the grid as parent the alert
            // text shows over the itinerary cells, and its location now counts from the grid's
            // corner.
            alertLabel.BackColor = Color.Transparent;

            #region "UI startup"



            // Add 16 rows to ItineraryGridView, one for each segment, and shade the grid
            itineraryGridView.Rows.Clear();
            // Visual styles are turned off so the custom header back colour is actually drawn.
            itineraryGridView.EnableHeadersVisualStyles = false;
            itineraryGridView.ColumnHeadersDefaultCellStyle.BackColor = headerBack;
            // Sized so that about ten rows fit below the header: with the designer sizes, (274 -
            // 40) / 10 gives 23 by integer division, and the vertical scroll bar reaches the other
            // six of the 16 rows.
            int rowHeight = (itineraryGridView.Height - itineraryGridView.ColumnHeadersHeight) / 10;
            for (int i = 0; i < segments; ++i)
            {
                itineraryGridView.Rows.Add();
                itineraryGridView.Rows[i].Height = rowHeight;
                // Segment numbers run from 1 to 16 in the read-only first column.
                itineraryGridView.Rows[i].Cells["Segment"].Value = i + 1;
            }
            foreach (DataGridViewRow row in itineraryGridView.Rows)
            {
                row.DefaultCellStyle.BackColor = cellBack;
                row.DefaultCellStyle.SelectionBackColor = cellBack;
                row.DefaultCellStyle.ForeColor = cellFore;
                row.DefaultCellStyle.SelectionForeColor = cellFore;
                row.Cells["Segment"].Style.BackColor = headerBack;
                // A foreground equal to the background hides the number; getFqp reveals it for
                // completed leading rows by setting the foreground to cellFore.
                row.Cells["Segment"].Style.ForeColor = headerBack;
                row.Cells["Segment"].Style.Padding = new Padding(0, 0, 3, 0);
                row.Cells["Segment"].Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                row.Cells["Segment"].Style.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
                row.Cells["Date"].Style.Padding = new Padding(6, 0, 0, 0);
                row.Cells["Date"].Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                row.Cells["FareBasis"].Style.Padding = new Padding(6, 0, 0, 0);
                row.Cells["FareBasis"].Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
                // Each row's combo gets the same three choices, and the blank entry lets a break
                // be removed again.
                string[] items = { "", "NB", "MB" };
                ((DataGridViewComboBoxCell)row.Cells["Break"]).DataSource = items;
            }

            //Initialize Options Grid
            optionsGridView.Rows.Clear();
            optionsGridView.EnableHeadersVisualStyles = false;
            optionsGridView.ColumnHeadersDefaultCellStyle.BackColor = headerBack;
            // The options grid always has exactly one row, and getFqp reads only row 0.
            optionsGridView.Rows.Add();
            optionsGridView.Rows[0].Height = rowHeight;
            optionsGridView.Rows[0].DefaultCellStyle.BackColor = cellBack;
            optionsGridView.Rows[0].DefaultCellStyle.SelectionBackColor = cellBack;
            optionsGridView.Rows[0].DefaultCellStyle.ForeColor = cellFore;
            optionsGridView.Rows[0].DefaultCellStyle.SelectionForeColor = cellFore;
            // The header takes whatever height the one row leaves: with the designer height of 73
            // and a row height of 23, it becomes 50.
            optionsGridView.ColumnHeadersHeight = optionsGridView.Height - rowHeight;

            optionsGridView.Refresh();
            optionsGridView.EditMode = DataGridViewEditMode.EditOnEnter;

            itineraryGridView.Refresh();
            itineraryGridView.EditMode = DataGridViewEditMode.EditOnEnter;
            #endregion

            // Both flags end false, so a reset leaves cell entry active and the cursor unlocked.
            formBuild = false;
            waitCursorLocked = false;
            this.ResumeLayout();
        }

        // Form is shown - (re) position buttons directly on top of itineraryGridView headers
        private void fqp_Shown(object sender, EventArgs e)
        {
            // Runs after the form is shown, so the Fill-mode column widths and header positions
            // are final before the buttons are laid over them.
            placeButton(carrierButton, "Carrier");
            placeButton(classButton, "Class");
            placeButton(dateButton, "Date");
            placeButton(fareButton, "FareBasis");
        }

        /// <summary>
        /// Resizes a button to one column header and moves it over that header; the header cell is
        /// row -1 in GetCellDisplayRectangle, whose result is relative to the grid, so the grid's
        /// own location is added to get form coordinates.
        /// </summary>
        private void placeButton(Control button, string columnName)
        { 
            int index = itineraryGridView.Columns[columnName].Index;
            button.BackColor = headerBack;
            button.Size = new Size(itineraryGridView.Columns[index].Width, itineraryGridView.ColumnHeadersHeight);
            Point location = itineraryGridView.GetCellDisplayRectangle(index, -1, false).Location;
            location.Offset(itineraryGridView.Location);
            button.Location = location;
        }
        #endregion

        #region "Button event procedures"
        // Issue the defined FQP command by transferring command to the Desktop
        private void sendButton_Click(object sender, EventArgs e)
        {
            // The cursor is set before the lock, and at the end the lock is cleared before the
            // cursor is reset; in the other order, fqp_CursorChanged would put the wait cursor
            // straight back.
            this.Cursor = Cursors.WaitCursor;
            waitCursorLocked = true;
            sendToDesktop(fqpTextBox.Text);
            waitCursorLocked = false;
            this.Cursor = Cursors.Default;
        }

        // Issue the defined FQP command by first placing the command on the Desktop (and Clipboard) and then issuing 'Get FQP' on the Desktop
        private void getButton_Click(object sender, EventArgs e)
        {
            // Same cursor order as sendButton_Click; what gets issued is the text box content,
            // possibly edited by hand, not a fresh getFqp result.
            this.Cursor = Cursors.WaitCursor;
            waitCursorLocked = true;
            issueFqp(fqpTextBox.Text);
            waitCursorLocked = false;
            this.Cursor = Cursors.Default;
        }

        // Exit applicaton
        private void exitButton_Click(object sender, EventArgs e)
        {
            // Both the Exit button and Escape, through CancelButton, come here.
            this.exit();
        }

        // Reset form
        private void clearButton_Click(object sender, EventArgs e)
        {
            // initForm rebuilds all rows and clears the command; focus then goes to the first
            // Origin cell with editing started, and the banner is shown over the empty command
            // box.
            initForm();
            itineraryGridView.CurrentCell = itineraryGridView["Origin", 0];
            itineraryGridView.CurrentCell.Selected = true;
            itineraryGridView.BeginEdit(true);
            banner.Visible = true;
        }

        // Shuts down the whole FQP application and exits.
        void exit()
        {
            base.Dispose();
            this.Close();
            Application.Exit();
        }
        #endregion

        #region "Create and Issue the FQP command"
        // Construct the FQP command from UI inputs
        private string getFqp()
        {
            // Walks the itinerary twice: first to decide whether one carrier and one fare basis
            // cover all complete rows, then to append each segment; the option fields follow at
            // the end.
            string fqp = "FQP";

            //Initialize itinerary variables
            string itnBaseCarrier = System.Convert.ToString(itineraryGridView.Rows[0].Cells["Carrier"].Value);
            // Row 0's carrier and fare basis are the candidates for common values; any complete
            // row that differs clears its candidate to an empty string.
            string itnBaseFB = System.Convert.ToString(itineraryGridView.Rows[0].Cells["FareBasis"].Value);

            // Scan itinerary and build the itnBaseCarrier and itnBaseFB variables and
            // test whether whole itinerary is on Base Carrier
            // This will determine whether we need to append these
            // to the FQP command instead of each segment.
            var fgCol = cellFore;
            // A complete row has both Origin and Destination; incomplete rows take no part in the
            // common-value test.
            foreach (DataGridViewRow row in itineraryGridView.Rows)
            {
                // Check for the last segment; Origin, Destination set
                if (!string.IsNullOrEmpty(System.Convert.ToString(row.Cells["Destination"].Value)) &
                    !string.IsNullOrEmpty(System.Convert.ToString(row.Cells["Origin"].Value)))
                {
                    // Check whether whole itinerary on Base Carrier
                    if (itnBaseCarrier != System.Convert.ToString(row.Cells["Carrier"].Value))
                    {
                        // Example: carriers BA, BA, AF clear the common carrier, so each segment
                        // later gets its own +carrier.
                        itnBaseCarrier = "";
                    }

                    // Check whether whole itinerary on Base Fare Basis
                    if (itnBaseFB != System.Convert.ToString(row.Cells["FareBasis"].Value))
                    {
                        itnBaseFB = "";
                    }
                }
                else
                {
                    // Once an incomplete row is met, fgCol stays headerBack, so only the segment
                    // numbers of the rows before it become visible.
                    fgCol = headerBack;
                }
                row.Cells["Segment"].Style.ForeColor = fgCol;
            }



            // Iterate through Itinerary grid and construct fqp command.
            string prevCity = "";
            // The second pass stops at the first row lacking an Origin or a Destination, so
            // segments after a gap are not included.
            foreach (DataGridViewRow row in itineraryGridView.Rows)
            {
                string originCode = System.Convert.ToString(row.Cells["Origin"].Value);
                string destinationCode = System.Convert.ToString(row.Cells["Destination"].Value);

                // Exit loop on first empty row since we have no further coded segments
                if (string.IsNullOrEmpty(originCode)) { break; }
                if (string.IsNullOrEmpty(destinationCode)) { break; }

                // Check for error in segment data and exit prematurely if found.
                foreach (DataGridViewCell cell in row.Cells)
                {
                    // Any cell coloured errorBack by checkItinerary aborts the whole command with
                    // errorMsg.
                    if (cell.Style.BackColor == errorBack)
                    {
                        return errorMsg;
                    }
                }

                //Check whether Origin should be included
                if (row.Index > 0)
                {
                    // Connecting segments, where the origin equals the previous destination, share
                    // that city; a break in the chain adds -- and the new origin. Example: LON-PAR
                    // then PAR-ROM gives FQPLONPARROM, while LON-PAR then NCE-ROM gives
                    // FQPLONPAR--NCEROM.
                    if (prevCity != originCode)
                    {
                        fqp = fqp + "--";
                    }
                }
                if (prevCity != originCode)
                {
                    fqp = fqp + originCode;
                }

                // Append Date to segment
                if (!string.IsNullOrEmpty(System.Convert.ToString(row.Cells["Date"].Value)))
                {
                    fqp = fqp + System.Convert.ToString(row.Cells["Date"].Value);
                }

                // Append Carrier to segment
                if (!string.IsNullOrEmpty(System.Convert.ToString(row.Cells["Carrier"].Value)))
                {
                    // A per-segment +carrier is written only when there is no common carrier;
                    // otherwise the carrier is added once after the itinerary.
                    if (itnBaseCarrier == "")
                    {
                        fqp = fqp + "+" + System.Convert.ToString(row.Cells["Carrier"].Value);
                    }
                }

                // Append Class to segment
                if (!string.IsNullOrEmpty(System.Convert.ToString(row.Cells["Class"].Value)))
                {
                    // Class is always written per segment, as a dot followed by the class letter.
                    fqp = fqp + "." + System.Convert.ToString(row.Cells["Class"].Value);
                }

                // Append Fare Basis to segment
                if (!string.IsNullOrEmpty(System.Convert.ToString(row.Cells["FareBasis"].Value)))
                {
                    if (itnBaseFB == "")
                    {
                        // When the fare basis differs between segments, each one is enclosed in @
                        // on both sides.
                        fqp = fqp + "@" + System.Convert.ToString(row.Cells["FareBasis"].Value) + "@";
                    }
                }

                // Append Stopover to segment
                if (System.Convert.ToString(row.Cells["Stopover"].Value) == "X")
                {
                    // Only an X in Stopover is written; S passes validation but adds nothing here.
                    fqp = fqp + "X-";
                }

                // Append Break to segment
                if (!string.IsNullOrEmpty(System.Convert.ToString(row.Cells["Break"].Value)))
                {
                    fqp = fqp + System.Convert.ToString(row.Cells["Break"].Value) + "-";
                }

                // Append Destination to segment
                fqp = fqp + destinationCode;

                // Remembered so the next row's origin can be left out when it connects.
                prevCity = destinationCode;
            }


            // Exit if no itinerary yet defined
            if (fqp == "FQP")
            {
                // An empty result, not an error, tells processFqp to show the banner and disable
                // sending.
                return "";
            }

            // Check for error in the fare options fields
            foreach (DataGridViewCell cell in optionsGridView.Rows[0].Cells)
            {
                // Option errors are checked only once at least one segment exists.
                if (cell.Style.BackColor == errorBack)
                {
                    return errorMsg;
                }
            }


            // Append Base Carrier if whole itinerary is on one carrier
            if (!string.IsNullOrEmpty(itnBaseCarrier))
            {
                fqp = fqp + "+" + itnBaseCarrier;
            }

            if (!string.IsNullOrEmpty(System.Convert.ToString(optionsGridView.Rows[0].Cells["AccountCode"].Value)))
            {
                fqp = fqp + "/-" + System.Convert.ToString(optionsGridView.Rows[0].Cells["AccountCode"].Value);
            }

            //Append command with common Fare Basis if present
            if (!string.IsNullOrEmpty(itnBaseFB))
            {
                fqp = fqp + "/@" + itnBaseFB;
            }

            //Append optional Fare Options
            if (!string.IsNullOrEmpty(System.Convert.ToString(optionsGridView.Rows[0].Cells["PoS"].Value)))
            {
                fqp = fqp + "." + System.Convert.ToString(optionsGridView.Rows[0].Cells["PoS"].Value);
            }

            if (!string.IsNullOrEmpty(System.Convert.ToString(optionsGridView.Rows[0].Cells["PTC"].Value)))
            {
                fqp = fqp + "/*" + System.Convert.ToString(optionsGridView.Rows[0].Cells["PTC"].Value);
            }

            if (!string.IsNullOrEmpty(System.Convert.ToString(optionsGridView.Rows[0].Cells["ValidatingCarrier"].Value)))
            {
                fqp = fqp + "/C" + System.Convert.ToString(optionsGridView.Rows[0].Cells["ValidatingCarrier"].Value);
            }

            // Convert.ToBoolean reads the check box value: the Private column stores the strings
            // true and false, the Published column stores plain booleans, and an unset null cell
            // converts to false.
            if (System.Convert.ToBoolean(optionsGridView.Rows[0].Cells["PrivateOnly"].Value))
            {
                fqp = fqp + "/:P";
            }

            if (System.Convert.ToBoolean(optionsGridView.Rows[0].Cells["PublishedOnly"].Value))
            {
                fqp = fqp + "/:N";
            }

            if (!string.IsNullOrEmpty(System.Convert.ToString(optionsGridView.Rows[0].Cells["TicketingDate"].Value)))
            {
                fqp = fqp + ".T" + System.Convert.ToString(optionsGridView.Rows[0].Cells["TicketingDate"].Value);
            }



            // Restrict command to maximum permissible length
            if (fqp.Length > maxLen)
            {
                fqp = "ERROR - Command line exceeds " + maxLen.ToString() + " characters";
            }

            return fqp;
        }

        // Clean up the Transaction string from the FQP text box
        // and issue 'Get FQP' in a separate window
        private void issueFqp(string transaction)
        {
            // Shows a GetFqp window first and pumps messages with DoEvents so it is drawn before
            // Get runs on the UI thread; the > characters and the line breaks added by processFqp
            // are stripped first.
            GetFqp getFqp = new GetFqp();
            getFqp.Show();
            Application.DoEvents();
            transaction = transaction.Replace(">", null).Replace(Environment.NewLine, null);
            getFqp.Get(transaction);
            fqpCounter++;
        }
        #endregion

        #region "Galileo Desktop interface functions"

        // Clean up the Transaction string from the FQP text box
        // Transfer FQP command to Galileo Desktop if running
        private bool sendToDesktop(string transaction)
        {
            // Returns true when a target window was found and activated, and false when the
            // command was empty or no window was found.
            IntPtr hWnd = IntPtr.Zero;
            bool intelliSellFQP = false;

            // Copy FQP command from our FQP text box to Clipboard.
            transaction = transaction.Replace(">", null).Replace(Environment.NewLine, null);
            // An emptied command box leaves nothing to copy or send.
            if (transaction.Length == 0) return false;
            // The clipboard is filled before any window search, so from here on the command stays
            // available for a manual paste whatever happens.
            Clipboard.SetText(transaction);

            // Locate and transfer FQP Command to Galileo Desktop if running
            Process[] processes = Process.GetProcessesByName("viewpoint");
            // If several processes match, the last one's main window handle is kept; a process
            // with no main window leaves IntPtr.Zero.
            foreach (Process proc in processes)
            {
                hWnd = proc.MainWindowHandle;
            }

            //Bring Galileo Desktop to foreground and paste command line
            if (hWnd != System.IntPtr.Zero)
            {
                processes = Process.GetProcesses();
                foreach (Process proc in processes)
                {
                    // If any running process name contains this text, no keystrokes are sent;
                    // instead, the alert label asks the user to paste and press Enter themselves.
                    if (proc.ProcessName.Contains("Smartpoint"))
                    {
                        intelliSellFQP = true;
                        alertLabel.Visible = true;
                        // DoEvents lets the label paint before the two-second Sleep blocks the UI
                        // thread, and again after it is hidden.
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(2000);
                        alertLabel.Visible = false;
                        Application.DoEvents();
                        break;
                    }
                }
                // A minimized window is restored before it is brought to the front, since the keys
                // go to whichever window has focus.
                if (IsIconic(hWnd))
                {
                    ShowWindow(hWnd, SW_RESTORE);
                }
                SetForegroundWindow(hWnd);
                if (!intelliSellFQP)
                {
                    // A 200 ms pause gives the activated window time to take focus before Ctrl+V
                    // and Enter are sent with SendWait.
                    System.Threading.Thread.Sleep(200);
                    SendKeys.SendWait("^v");
                    SendKeys.SendWait("{ENTER}");
                }

                return true;
            }
            else
            {
                // With no window found, the clipboard still holds the command, and the message
                // says so.
                MessageBox.Show("Galileo Desktop not running\nFQP command has been placed on Clipboard", "Unable to issue FQP", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }
        #endregion

        #region "Event procedures"
        // Update the FQP command and validate data
        private void processFqp()
        {
            // Update FQP command preview
            string fqp = getFqp();

            // Called after every validated cell change and after copyDownwards; it replaces the
            // text box content each time, so manual edits in the box last only until the next grid
            // change.
            fqpTextBox.ForeColor = cellFore;
            // Error results are shown unwrapped in errorFore colour, with both send buttons
            // disabled.
            if (fqp.StartsWith("ERROR"))
            {
                // Display any error condition in place of FQP command
                fqpTextBox.ForeColor = errorFore;
                fqpTextBox.Text = fqp;
                sendButton.Enabled = false;
                getButton.Enabled = false;
            }
            else
            {
                // Format FQP command by wrapping the lines of text at 80 characters
                int index = 0;         // Keep track of current character count.
                // Example: a 170-character command becomes lines of 80, 80 and 10 characters, and
                // a command of exactly 80 gets a trailing line break.
                String result = "";    // Working string (without return chars);

                // Loop through every letter of text
                foreach (char letter in fqp)
                {
                    result = result + letter;

                    index++;    // Increment character counter

                    // If return is nessesary, then return char should be added to string.
                    if (index == wrapText)
                    {
                        result += Environment.NewLine;
                        index = 0;
                    }
                }

                // assign result to text variable for onward processing.
                fqp = result; 
                
                // If the fqp field is empty then show the banner to the user.
                if (!string.IsNullOrEmpty(fqp))
                {
                    banner.Visible = false;
                }
                else
                {
                    banner.Visible = true;
                }


                // Set enablement rules on the buttons
                fqpTextBox.Text = fqp;
                // Sending is enabled only when the wrapped text starts with FQP or >FQP.
                if (fqp.StartsWith("FQP") || fqp.StartsWith(">FQP"))
                {
                    sendButton.Enabled = true;
                    getButton.Enabled = true;
                }
                else
                {
                    sendButton.Enabled = false;
                    getButton.Enabled = false;
                }
            }
        }

        // Checks Fare Option fields when their value changes 
        private void optionsGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // The handler is detached while checkOptions rewrites the cell value, which would
            // otherwise raise this event again and recurse; the command is rebuilt after the
            // handler is reattached.
            if (e.RowIndex == 0)
            {
                optionsGridView.CellValueChanged -= optionsGridView_CellValueChanged;
                checkOptions(e.ColumnIndex);
                optionsGridView.CellValueChanged += optionsGridView_CellValueChanged;
                processFqp();
            }
        }

        /// <summary>
        /// Works on the current cell, and the column index only chooses the check; the value is
        /// upper-cased and stripped of spaces first, and an empty value is always valid.
        /// </summary>
        private void checkOptions(int column)
        {
            bool err = false;
            string value = System.Convert.ToString(optionsGridView.CurrentCell.Value).ToUpper().Replace(" ", "");
            optionsGridView.CurrentCell.Value = value;
            string colName = optionsGridView.Columns[column].Name;
            Color bg = cellBack;
            if (!string.IsNullOrEmpty(value))
            {
                switch (colName)
                {
                    case "PoS":
                        err = checkCity(value);
                        break;
                    case "ValidatingCarrier":
                        err = checkCarrier(value);
                        break;
                    case "TicketingDate":
                        // Add leading zero if missing
                        if (checkRegex(@"\b\d[A-Z]{3}", value))
                        {
                            // Example: 5MAR matches and becomes 05MAR; 15MAR does not match,
                            // because no word boundary comes before the 5.
                            value = "0" + value;
                            optionsGridView.CurrentCell.Value = value;
                        }
                        err = checkDate(value);
                        break;
                    default:
                        break;
                }
            }

            if (err)
            {
                bg = errorBack;
            }

            // A valid value resets the cell to cellBack, which clears an earlier error colour that
            // getFqp would otherwise still see.
            optionsGridView.CurrentCell.Style.BackColor = bg;
            optionsGridView.CurrentCell.Style.SelectionBackColor = bg;
        }

        // Required to commit the data to the cell without having to wait for the cell to be exited
        // data is not committed until row is exited.
        private void optionsGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Columns 5 and 6 are the two check boxes; committing at once makes CellValueChanged
            // fire on each click rather than when the cell is left.
            if(optionsGridView.CurrentCell.ColumnIndex > 4 && optionsGridView.IsCurrentCellDirty)
            {
                optionsGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }



        // Skips the segment number column
        // Copies the previous segment's destination into the origin field
        private void itineraryGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // Ignored while initForm builds the rows.
            if (formBuild) { return; }
            // The handler is detached for the rest of the method and reattached at the end.
            this.itineraryGridView.CellEnter -= new DataGridViewCellEventHandler(this.itineraryGridView_CellEnter);
            if (e.ColumnIndex == 0)
            {
                try
                {
                    // The read-only number column is skipped by queueing a right-arrow key.
                    SendKeys.Send("{right}");
                }
                catch
                {
                    MessageBox.Show(e.ColumnIndex.ToString());
                }
            }
            // Copy previous destination into next segment's origin
            if (e.ColumnIndex == 1 && e.RowIndex > 0)
            {
                if(string.IsNullOrEmpty(System.Convert.ToString(itineraryGridView.CurrentCell.Value)))
                {
                    // Entering an empty Origin in row 2 or later fills it with the previous
                    // Destination; setting Value raises CellValueChanged, so the city is validated
                    // and the command rebuilt.
                    itineraryGridView.CurrentCell.Value = System.Convert.ToString(itineraryGridView.Rows[e.RowIndex - 1].Cells["Destination"].Value);
                }
            }
            this.itineraryGridView.CellEnter += new DataGridViewCellEventHandler(this.itineraryGridView_CellEnter);
        }

        // Checks validity of data in each cell whenever its value changes
        private void itineraryGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Column 0 is the read-only segment number and is never checked; the handler is
            // detached around checkItinerary because it rewrites the cell value.
            if (e.RowIndex >= 0 && e.ColumnIndex > 0)
            {
                itineraryGridView.CellValueChanged -= itineraryGridView_CellValueChanged;
                checkItinerary(e.RowIndex, e.ColumnIndex);
                itineraryGridView.CellValueChanged += itineraryGridView_CellValueChanged;
                processFqp();
            }
        }

        /// <summary>
        /// Normalises the cell in place to upper case without spaces, then validates it by column;
        /// columns with no check, such as FareBasis and Break, always end up valid.
        /// </summary>
        private void checkItinerary(int row, int column)
        {
            // Format value in cell in preparation for validation
            string value = System.Convert.ToString(itineraryGridView.Rows[row].Cells[column].Value).ToUpper().Replace(" ", "");
            string colName = itineraryGridView.Columns[column].Name;
            itineraryGridView.Rows[row].Cells[column].Value = value;
            bool err = false;
            Color bg = cellBack;
            if (!string.IsNullOrEmpty(value))
            {
                bg = cellBack;
                switch (colName)
                {
                    case "Origin":
                    case "Destination":
                        err = checkCity(value);
                        break;
                    case "Carrier":
                        err = checkCarrier(value);
                        break;
                    case "Class":
                        err = checkClass(value);
                        break;
                    case "Date":
                        // Add leading zero if missing
                        if (checkRegex(@"\b\d[A-Z]{3}", value))
                        {
                            value = "0" + value;
                            itineraryGridView.CurrentCell.Value = value;
                        }
                        err = checkDate(value);
                        break;
                    case "Stopover":
                        err = checkStopover(value);
                        break;
                    default:
                        break;
                }
            }

            if (err)
            {
                bg = errorBack;
            }


            // Both the background and the selection background are set, because cells are selected
            // while being edited and getFqp reads Style.BackColor.
            itineraryGridView.Rows[row].Cells[column].Style.BackColor = bg;
            itineraryGridView.Rows[row].Cells[column].Style.SelectionBackColor = bg;
        }


        // Individual data entry validation procedures
        private bool checkCity(string cell)
        {
            // Citycodes must be 3 alphabetical characters
            return !checkRegex(@"[A-Z]{3}", cell);
        }

        /// <summary>
        /// Returns true for an invalid carrier. Neither pattern is anchored: any two adjacent
        /// digits make it invalid; otherwise, any two adjacent letters or digits make it valid.
        /// Example: 12 is invalid, A1 and BA are valid, and a lone B is invalid.
        /// </summary>
        private bool checkCarrier(string cell)
        {
            // Cannot consist of two digits
            if (checkRegex(@"\d{2}", cell))
            {
                return true;
            }

            // Remainder must be alpha-numeric
            return !checkRegex(@"[A-Z0-9]{2}", cell);
        }

        /// <summary>
        /// True, meaning invalid, unless the value contains a letter; the column accepts one
        /// character.
        /// </summary>
        private bool checkClass(string cell)
        {
            return !checkRegex(@"[A-Z]{1}", cell);
        }

        /// <summary>
        /// True, meaning invalid, unless the value contains one or two digits, a three-letter month
        /// and optionally two more digits, bounded as a word; 05MAR passes and MAR05 fails.
        /// </summary>
        private bool checkDate(string cell)
        {
            // Date must be in the format DDMMM or DDMMMYY
            return !checkRegex(@"\b\d{1,2}(JAN|FEB|MAR|APR|MAY|JUN|JUL|AUG|SEP|OCT|NOV|DEC)(\d{2})?\b", cell);
        }

        /// <summary>
        /// True, meaning invalid, unless the value contains S or X; the column accepts one
        /// character.
        /// </summary>
        private bool checkStopover(string cell)
        {
            return !checkRegex(@"[SX]", cell);
        }


        // Regular expression test function
        private bool checkRegex(string expression, string cellValue)
        {
            // A new Regex is built on every call, and the value is upper-cased again so the
            // patterns need only capital letters.
            Regex regex = new Regex(expression);
            return regex.Match(cellValue.ToUpper()).Success;
        }
        #endregion


        #region "Mass apply form buttons"
        // Apply Carrier to whole itinerary
        private void carrierButton_Click(object sender, EventArgs e)
        {
            copyDownwards("Carrier");
        }

        // Apply Class to whole itinerary
        private void classButton_Click(object sender, EventArgs e)
        {
            copyDownwards("Class");
        }

        // Apply Date to whole itinerary
        private void dateButton_Click(object sender, EventArgs e)
        {
            copyDownwards("Date");
        }


        // Apply Fare Basis to whole itinerary
        private void fareButton_Click(object sender, EventArgs e)
        {
            copyDownwards("FareBasis");
        }

        // Apply Carrier, Class, Date and Fare Basis to whole itinerary
        private void allButton_Click(object sender, EventArgs e)
        {
            // Each copyDownwards call works on the same leading complete rows and rebuilds the
            // command.
            copyDownwards("Carrier");
            copyDownwards("Class");
            copyDownwards("Date");
            copyDownwards("FareBasis");
        }

        // Copy each filled value downwards into the empty cells of the itinerary column
        private void copyDownwards(string columnName)
        {
            // EndEdit commits a value still being typed so it takes part in the copy; the current
            // cell is then normalised the same way checkItinerary does it.
            itineraryGridView.EndEdit();
            itineraryGridView.CurrentCell.Value = System.Convert.ToString(itineraryGridView.CurrentCell.Value).ToUpper().Replace(" ", "");

            int column = itineraryGridView.Columns[columnName].Index;
            string cellValue = null;
            foreach (DataGridViewRow row in itineraryGridView.Rows)
            {
                // Only the leading rows with both Origin and Destination are filled.
                if (string.IsNullOrEmpty(System.Convert.ToString(row.Cells["Origin"].Value))) break;
                if (string.IsNullOrEmpty(System.Convert.ToString(row.Cells["Destination"].Value))) break;
                string cell = System.Convert.ToString(row.Cells[column].Value);
                if (!string.IsNullOrEmpty(cell))
                {
                    // The last non-empty value is carried down into the empty cells below it.
                    // Example: BA, empty, AF, empty becomes BA, BA, AF, AF; empty cells above the
                    // first value stay empty.
                    cellValue = cell;
                }
                else
                {
                    // Each assignment raises CellValueChanged, so copied values are validated.
                    row.Cells[column].Value = cellValue;
                }
            }
            processFqp();
        }

        #endregion

        #region "Cell Management events"
        // Cell Enter and Cell Leave events used to highlight the currently selected cell
        private void optionsGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            // For the two check-box columns, the selection colour is swapped on enter and leave to
            // mark the current cell, since elsewhere the selection colour equals cellBack.
            if (e.ColumnIndex > 4)
            {
                optionsGridView.CurrentCell.Style.SelectionBackColor = selectionBack;
            }
        }

        private void optionsGridView_CellLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex > 4)
            {
                optionsGridView.CurrentCell.Style.SelectionBackColor = cellBack;
            }
        }
        #endregion

        #region "Text entry methodology"
        // Send HOME key on ENTER key
        private void itineraryGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {

            // The grid reuses its editing control, so the handler is removed before it is added.
            if (e.Control is DataGridViewTextBoxEditingControl)
            {
                (e.Control as TextBox).PreviewKeyDown -= editingControl_PreviewKeyDown;
                (e.Control as TextBox).PreviewKeyDown += editingControl_PreviewKeyDown;
            }

            // The Break column's combo editor gets the same Enter handling.
            if (e.Control is DataGridViewComboBoxEditingControl)
            {
                (e.Control as ComboBox).PreviewKeyDown -= editingControl_PreviewKeyDown;
                (e.Control as ComboBox).PreviewKeyDown += editingControl_PreviewKeyDown;
            }
        }

        /// <summary>
        /// The options grid has no combo columns, so only text editors are hooked.
        /// </summary>
        private void optionsGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control is DataGridViewTextBoxEditingControl)
            {
                (e.Control as TextBox).PreviewKeyDown -= editingControl_PreviewKeyDown;
                (e.Control as TextBox).PreviewKeyDown += editingControl_PreviewKeyDown;
            }
        }

        private void editingControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                SendKeys.Send("{home}");
        }

        /// <summary>
        /// Covers Enter when the grid itself has focus, such as on the check-box columns, which
        /// have no text editor.
        /// </summary>
        private void optionsGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                SendKeys.Send("{home}");
        }

        #endregion

        #region "Keyboard catch"
        // Traps keyboard entry into the form and lets only letters and digits through outside the FQP text box
        private void fqp_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters such as Backspace and Enter always pass through.
            if (char.IsControl(e.KeyChar))
                return;

            // Entry in the FQP text box is left untouched
            if (this.ActiveControl.Name == "fqpTextBox")
                return;

            // Alter keyboard stream if selected culture is Czech not requried on French etc because the keyboardd strokes match characters froms those regions
            if (InputLanguage.CurrentInputLanguage.Culture.ToString().Contains("cs"))
            {
                // Under a Czech input language, these characters are turned into digits, and ú and
                // ů are dropped.
                switch (e.KeyChar.ToString().ToLower())
                {
                    case "+":
                        e.KeyChar = '1';
                        break;
                    case "ě":
                        e.KeyChar = '2';
                        break;
                    case "š":
                        e.KeyChar = '3';
                        break;
                    case "č":
                        e.KeyChar = '4';
                        break;
                    case "ř":
                        e.KeyChar = '5';
                        break;
                    case "ž":
                        e.KeyChar = '6';
                        break;
                    case "ý":
                        e.KeyChar = '7';
                        break;
                    case "á":
                        e.KeyChar = '8';
                        break;
                    case "í":
                        e.KeyChar = '9';
                        break;
                    case "é":
                        e.KeyChar = '0';
                        break;
                    case "ú":
                    case "ů":
                        e.Handled = true;
                        break;
                    default:
                        break;
                }
            }


            // Suppress every character that is not a letter or digit
            if (!Char.IsLetterOrDigit(e.KeyChar))
            {
                // Anything that is still not a letter or a digit is swallowed, so grid cells
                // receive only letters and digits.
                e.Handled = true;
            }
        }
        #endregion

        #region "User interface design items"
        //Launch User Guide button click event
        private void guideButton_Click(object sender, EventArgs e)
        {
            try
            {
                // UseShellExecute lets the operating system open the address in the default
                // browser; any failure shows a warning instead.
                Process.Start(new ProcessStartInfo { FileName = userGuideUrl, UseShellExecute = true });
            }
            catch
            {
                MessageBox.Show("User Guide is not available\n\nEnsure that you have installed the latest version of Fare Builder", "Sorry", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        // Shortcut key to open User Guide
        private void fqp_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview lets this shortcut work whichever control has focus.
            if (e.Alt && e.KeyCode == Keys.B)
            {
                guideButton.PerformClick();
            }
        }

        // Lock the hourglass cursor while we are prepping FQP command and Send FQP operation is been carried out.
        private void fqp_CursorChanged(object sender, EventArgs e)
        {
            // See sendButton_Click for the order in which the flag and the cursor must be set.
            if (waitCursorLocked)
            {
                this.Cursor = Cursors.WaitCursor;
            }
        }
        #endregion

    }


}
