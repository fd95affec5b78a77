using System;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsShell
{
    // A button that shows its Text as a title with NoteText under it in a smaller font, drawn by the
    // control itself.
    public class CommadLinkButton : Button
    {
        private string noteText = "";

        public string NoteText
        {
            get { return noteText; }
            set { noteText = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Parent != null ? Parent.BackColor : BackColor);

            Rectangle frame = new Rectangle(0, 0, Width - 1, Height - 1);
            if (Enabled && (Focused || ClientRectangle.Contains(PointToClient(Cursor.Position))))
            {
                using (SolidBrush brush = new SolidBrush(Color.FromArgb(232, 242, 252)))
                    g.FillRectangle(brush, frame);
                g.DrawRectangle(SystemPens.Highlight, frame);
            }

            Color titleColor = Enabled ? Color.FromArgb(0, 51, 153) : SystemColors.GrayText;
            Color noteColor = Enabled ? ForeColor : SystemColors.GrayText;
            using (Font titleFont = new Font(Font.FontFamily, Font.Size * 1.5f))
            {
                TextRenderer.DrawText(g, "\u2192", titleFont, new Point(8, 10), titleColor);
                TextRenderer.DrawText(g, Text, titleFont, new Rectangle(36, 10, Width - 46, titleFont.Height), titleColor, TextFormatFlags.EndEllipsis);
                TextRenderer.DrawText(g, NoteText, Font, new Rectangle(36, 14 + titleFont.Height, Width - 46, Height - 20 - titleFont.Height), noteColor, TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
            }
        }
    }
}
