namespace Sydelia.SimTradeV4.Client.Seal
{
	using System.Drawing;
	using System.Drawing.Drawing2D;

	/// <summary>
	/// Draws the seal text centred in Position, using the first point size that no longer fits the
	/// box.
	/// </summary>
	public class PersonalSealTextLayout : SealTextLayout
	{
		private Rectangle position;
		public Rectangle Position
		{
			get
			{
				return this.position;
			}
			set
			{
				this.position = value;
			}
		}

		public override void Draw(Graphics g)
		{
			Matrix m = new Matrix();
			m.Reset();
			g.Transform = m;

            this.fontSize = 20;
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			format.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
            // Tries sizes 2 to 99 and keeps the first that overflows the box when measured in
            // points. The path below takes that size in pixels, so the drawn text fits. If none
            // overflows, the size stays 20.
            for (int i = 2; i < 100; i++)
            {
                using (Font font = new Font(this.fontName, i))
                {
                    SizeF tempRect = g.MeasureString(this.text, font, new PointF(), format);
                    if (tempRect.Width > this.position.Width || tempRect.Height > this.position.Height)
                    {
                        this.fontSize = i;
                        break;
                    }
                }
            }
            
			using (Font f = new Font(this.fontName, this.fontSize))
			{
                GraphicsPath theGraphicsPath = new GraphicsPath(FillMode.Winding);
                theGraphicsPath.AddString(this.text,
                    f.FontFamily, (int)f.Style, f.Size,
                    this.position, format);
                // Outlines and fills the same path in the ink colour, so glyph edges get a
                // one-pixel stroke on top of the fill.
                g.DrawPath(new Pen(this.inkColor), theGraphicsPath);
                g.FillPath(new SolidBrush(this.inkColor), theGraphicsPath);
			}
        }
    }

}
