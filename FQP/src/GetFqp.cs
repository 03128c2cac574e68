/*
 * A window that sends one command through Send on a new FakeGalileo and lists the reply line by
 * line; the constructor reads fqp.fqpCounter into the title, so callers construct the window first
 * and then call Get with the command.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace FQP
{
    /// <summary>
    /// Shows Galileo's reply to one FQP command; the title carries the window's number.
    /// </summary>
    public class GetFqp : Form
    {
        private IContainer components;
        private TextBox replyBox;

        public GetFqp()
        {
            InitializeComponent();

            this.Text = "FQP reply " + fqp.fqpCounter;
        }

        public void Get(string transaction)
        {
            FakeGalileo gal = new FakeGalileo();
            // The alternation tries \r\n first, so a Windows line ending gives one break rather
            // than an extra empty line.
            replyBox.Lines = Regex.Split(gal.Send(transaction), "\r\n|\r|\n");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.replyBox = new TextBox();
            this.SuspendLayout();
            // 
            // replyBox
            // 
            this.replyBox.Dock = DockStyle.Fill;
            this.replyBox.Font = new Font("Courier New", 10.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.replyBox.Multiline = true;
            this.replyBox.Name = "replyBox";
            this.replyBox.ReadOnly = true;
            this.replyBox.ScrollBars = ScrollBars.Both;
            this.replyBox.TabIndex = 0;
            this.replyBox.WordWrap = false;
            // 
            // GetFqp
            // 
            this.ClientSize = new Size(740, 480);
            this.Controls.Add(this.replyBox);
            this.Name = "GetFqp";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
