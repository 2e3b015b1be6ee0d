using System.Drawing;
using System.Windows.Forms;

namespace SystemStartSequencer
{ public class ServerList : Form
    { private ServerList()
        { InitializeComponent(); }

        private void OnBorderPaint(object sender, PaintEventArgs e)
        {
            using (var borderPen = new Pen(Color.White))
            { e.Graphics.DrawRectangle(borderPen, 0, 0, Width - 1, Height - 1); }
        }

        public static DialogResult SaveLine(IWin32Window owner, string text, string caption)
        { 
            var messageBox = new ServerList
            { Text = caption, m_text = { Text = text } };

            var result = messageBox.ShowDialog(owner);
            messageBox.Dispose();
            return result;
        }

        /// <summary> Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary> Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            m_text = new Label();
            m_yesButton = new Button();
            m_noButton = new Button();
            pictureBox = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit();
            SuspendLayout();
            // 
            // m_text
            // 
            m_text.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            m_text.BackColor = Color.Transparent;
            m_text.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            m_text.Location = new Point(12, 56);
            m_text.Name = "m_text";
            m_text.Size = new Size(312, 75);
            m_text.TabIndex = 1;
            m_text.Text = "label1";
            m_text.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // m_yesButton
            // 
            m_yesButton.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            m_yesButton.DialogResult = DialogResult.Yes;
            m_yesButton.FlatStyle = FlatStyle.Flat;
            m_yesButton.Location = new Point(168, 134);
            m_yesButton.Name = "m_yesButton";
            m_yesButton.Size = new Size(75, 23);
            m_yesButton.TabIndex = 2;
            m_yesButton.Text = "Yes";
            m_yesButton.UseVisualStyleBackColor = false;
            // 
            // m_noButton
            // 
            m_noButton.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            m_noButton.DialogResult = DialogResult.No;
            m_noButton.FlatStyle = FlatStyle.Flat;
            m_noButton.Location = new Point(249, 134);
            m_noButton.Name = "m_noButton";
            m_noButton.Size = new Size(75, 23);
            m_noButton.TabIndex = 3;
            m_noButton.Text = "No";
            m_noButton.UseVisualStyleBackColor = false;
            // 
            // pictureBox
            // 
            pictureBox.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
            pictureBox.Image = MenuSerializer.PRIRORALogo_Small;
            pictureBox.Location = new Point(12, 12);
            pictureBox.Name = "pictureBox";
            pictureBox.Size = new Size(312, 41);
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox.TabIndex = 0;
            pictureBox.TabStop = false;
            // 
            // PRIRORAMessageBox
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Black;
            CancelButton = m_noButton;
            ClientSize = new Size(336, 170);
            ControlBox = false;
            Controls.Add(m_noButton);
            Controls.Add(m_yesButton);
            Controls.Add(m_text);
            Controls.Add(pictureBox);
            DoubleBuffered = true;
            ForeColor = Color.White;
            FormBorderStyle = FormBorderStyle.None;
            Name = "PriroraMessageBox";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "PRIRORAMessageBox";
            TopMost = true;
            Paint += new PaintEventHandler(OnBorderPaint);
            ((System.ComponentModel.ISupportInitialize)(pictureBox)).EndInit();
            ResumeLayout(false);
        }
        private System.ComponentModel.IContainer components;
        private Label m_text;
        private Button m_yesButton;
        private Button m_noButton;
        private PictureBox pictureBox;
    }
}
