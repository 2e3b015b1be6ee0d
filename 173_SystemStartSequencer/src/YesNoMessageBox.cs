/*
 * Shows a modal yes/no question in a borderless, always-on-top black window with a logo, a centred
 * white message and Yes and No buttons. The constructor is private, so callers go through
 * SearchBitmap, which builds the form, sets its caption and message, and shows it modally. It then
 * disposes the form and returns whichever button's result closed it. The Paint handler draws a
 * one-pixel white outline, because the form has no border of its own.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SystemStartSequencer
{
    public class YesNoMessageBox : Form
    {
        private System.ComponentModel.IContainer options_collection;
        private PictureBox optionsDocument;
        private Label filterText;
        private Button fl_expand;
        private Button fl_includeChildren;

        #region Constructors

        /// <summary>
        /// Builds all controls through DeployControl. The message and caption are left at
        /// placeholder text until SearchBitmap overwrites them.
        /// </summary>
        private YesNoMessageBox()
        {
            DeployControl();
        }

        private void ViewDockingPane(object sender, PaintEventArgs e)
        {
            //mainly used for the white outline
            using (Pen pen = new Pen(Color.White))
            {
                // DrawRectangle covers width+1 by height+1 pixels, so subtracting one keeps the
                // right and bottom edges visible; for a 336x170 form the outline runs from (0,0)
                // to (335,169).
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
        }

        #endregion

        #region Assign Component

        public static DialogResult SearchBitmap(IWin32Window owner, string filterID, string title)
        {
            // The initializer runs after the constructor, so it replaces the placeholder "label1"
            // text and the designer caption set in DeployControl.
            var dlg = new YesNoMessageBox {Text = title, filterText = {Text = filterID}};
            // Blocks until the form closes; each button carries a DialogResult, so clicking Yes or
            // No closes the dialog with that value, and Escape yields No through CancelButton.
            DialogResult result = dlg.ShowDialog(owner);
            // A form shown with ShowDialog is only hidden when closed, not disposed, so it is
            // released here after its result has been read.
            dlg.Dispose();
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose call (disposing true) releases the component container;
            // finalizer calls skip managed objects.
            if (disposing && (options_collection != null))
            {
                options_collection.Dispose();
            }
            base.Dispose(disposing);
        }

        private void DeployControl()
        {
            filterText = new Label();
            fl_expand = new Button();
            fl_includeChildren = new Button();
            optionsDocument = new PictureBox();
            ((ISupportInitialize) (optionsDocument)).BeginInit();
            // Suspends layout while controls are configured; it is paired with ResumeLayout and
            // EndInit at the end of this method.
            SuspendLayout();
            //
            // filterText
            // 
            filterText.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
            filterText.BackColor = Color.Transparent;
            filterText.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point,
                ((byte) (0)));
            filterText.Location = new Point(12, 56);
            filterText.Name = "m_text";
            filterText.Size = new Size(312, 75);
            filterText.TabIndex = 1;
            filterText.Text = @"label1";
            filterText.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // fl_expand
            // 
            fl_expand.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            fl_expand.DialogResult = DialogResult.Yes;
            fl_expand.FlatStyle = FlatStyle.Flat;
            fl_expand.Location = new Point(168, 134);
            fl_expand.Name = "m_yesButton";
            fl_expand.Size = new Size(75, 23);
            fl_expand.TabIndex = 2;
            fl_expand.Text = @"Yes";
            fl_expand.UseVisualStyleBackColor = false;
            // 
            // fl_includeChildren
            //
            fl_includeChildren.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            fl_includeChildren.DialogResult = DialogResult.No;
            fl_includeChildren.FlatStyle = FlatStyle.Flat;
            fl_includeChildren.Location = new Point(249, 134);
            fl_includeChildren.Name = "m_noButton";
            fl_includeChildren.Size = new Size(75, 23);
            fl_includeChildren.TabIndex = 3;
            fl_includeChildren.Text = @"No";
            fl_includeChildren.UseVisualStyleBackColor = false;
            // 
            // pictureBox
            // 
            optionsDocument.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
            optionsDocument.Image = AssemblyTree.PRIRORALogo_Small;
            optionsDocument.Location = new Point(12, 12);
            optionsDocument.Name = "pictureBox";
            optionsDocument.Size = new Size(312, 41);
            optionsDocument.SizeMode = PictureBoxSizeMode.Zoom;
            optionsDocument.TabIndex = 0;
            optionsDocument.TabStop = false;
            // 
            // PriroraMessageBox
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Black;
            // Pressing Escape acts as a click on No, so dismissing the dialog that way counts as a
            // No answer.
            CancelButton = fl_includeChildren;
            ClientSize = new Size(336, 170);
            ControlBox = false;
            Controls.Add(fl_includeChildren);
            Controls.Add(fl_expand);
            Controls.Add(filterText);
            Controls.Add(optionsDocument);
            DoubleBuffered = true;
            ForeColor = Color.White;
            FormBorderStyle = FormBorderStyle.None;
            Name = "PriroraMessageBox";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = @"PRIRORAMessageBox";
            TopMost = true;

            //outline
            Paint += ViewDockingPane;
            ((ISupportInitialize) (optionsDocument)).EndInit();
            // Passing false resumes layout without forcing an immediate layout pass; the controls
            // are laid out when the form is shown.
            ResumeLayout(false);
        }

        #endregion
    }
}
