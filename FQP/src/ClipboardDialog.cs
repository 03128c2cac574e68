/*
 * Offers to append a fixed line of text to the clipboard, replace the clipboard with it, or leave
 * it unchanged; each of the three buttons closes the form after acting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FQP
{
    /// <summary>
    /// The box shows the clipboard text as it was when the dialog opened.
    /// </summary>
    public class ClipboardDialog : Form
    {
        private IContainer components;
        private Button appendButton;
        private Button replaceButton;
        private Button cancelButton;
        private TextBox sampleBox;

        private void appendButton_Click(object sender, EventArgs e)
        {
            // Existing text, a newline, then the added text; an empty clipboard leaves a leading
            // newline.
            Clipboard.SetText(Clipboard.GetText() + Environment.NewLine + "Added text");
            this.Close();
        }

        private void replaceButton_Click(object sender, EventArgs e)
        {
            Clipboard.SetText("Added text");
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        public ClipboardDialog()
        {
            InitializeComponent();

            // Read once here, so later clipboard changes are not shown, and edits made in the box
            // are never written back.
            sampleBox.Text = Clipboard.GetText();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every button has DialogResult Cancel, so a modal caller gets Cancel whichever is
        /// pressed; Enter triggers Append, Escape triggers Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.appendButton = new Button();
            this.replaceButton = new Button();
            this.cancelButton = new Button();
            this.sampleBox = new TextBox();
            this.SuspendLayout();
            // 
            // appendButton
            // 
            this.appendButton.Cursor = Cursors.Hand;
            this.appendButton.DialogResult = DialogResult.Cancel;
            this.appendButton.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.appendButton.Location = new Point(108, 216);
            this.appendButton.Name = "appendButton";
            this.appendButton.Size = new Size(75, 35);
            this.appendButton.TabIndex = 8;
            this.appendButton.TabStop = false;
            this.appendButton.Text = "&Append";
            this.appendButton.UseVisualStyleBackColor = true;
            this.appendButton.Click += new EventHandler(this.appendButton_Click);
            // 
            // replaceButton
            // 
            this.replaceButton.Cursor = Cursors.Hand;
            this.replaceButton.DialogResult = DialogResult.Cancel;
            this.replaceButton.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.replaceButton.Location = new Point(202, 216);
            this.replaceButton.Name = "replaceButton";
            this.replaceButton.Size = new Size(75, 35);
            this.replaceButton.TabIndex = 9;
            this.replaceButton.TabStop = false;
            this.replaceButton.Text = "&Replace";
            this.replaceButton.UseVisualStyleBackColor = true;
            this.replaceButton.Click += new EventHandler(this.replaceButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Cursor = Cursors.Hand;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.cancelButton.Location = new Point(295, 216);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size(75, 35);
            this.cancelButton.TabIndex = 10;
            this.cancelButton.TabStop = false;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // sampleBox
            // 
            this.sampleBox.Font = new Font("Courier New", 8.830189F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.sampleBox.Location = new Point(9, 13);
            this.sampleBox.Multiline = true;
            this.sampleBox.Name = "sampleBox";
            this.sampleBox.ScrollBars = ScrollBars.Both;
            this.sampleBox.Size = new Size(361, 191);
            this.sampleBox.TabIndex = 11;
            // 
            // ClipboardDialog
            // 
            this.AcceptButton = this.appendButton;
            this.AutoScaleMode = AutoScaleMode.None;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size(379, 263);
            this.Controls.Add(this.sampleBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.replaceButton);
            this.Controls.Add(this.appendButton);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "ClipboardDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Clipboard already contains text data";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
