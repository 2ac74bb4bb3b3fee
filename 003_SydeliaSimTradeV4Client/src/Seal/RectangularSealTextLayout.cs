/*
 * Draws seal text centred inside a rectangle, with the font size chosen from the text's measured
 * size. Draw clears the graphics transform, picks the size, turns the text into a path laid out in
 * Position, and both outlines and fills that path in the ink colour.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace Sydelia.SimTradeV4.Client.Seal
{
	/// <summary>
	/// 在矩形框内出现，方正端庄，自动调整字数
	/// </summary>
	public class RectangularSealTextLayout : SealTextLayout
	{
		#region Fields
		private Rectangle position = new Rectangle();
		#endregion
		
		#region Properties
		public Rectangle Position
		{
			get{ return position;}
			set{ position = value;}
		}
		#endregion
		
		#region Ctor
		#endregion
		
		#region Methods
		public override void Draw(Graphics g)
		{
			// Resetting the transform keeps any rotation or offset left on g by earlier drawing
			// from moving the text.
			Matrix matrix = new Matrix();
			matrix.Reset();
			g.Transform = matrix;

			//确定字体大小应保证横竖不越界
			this.fontSize = 20;
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			format.FormatFlags = StringFormatFlags.NoWrap|StringFormatFlags.NoClip;
			// Sizes are tried upward from 2, and fontSize becomes the first size at which the
			// measured text is wider or taller than Position; if no size up to 99 does so, it
			// stays 20. For example, text that fits at 30 points and overflows at 31 gets 31.
			for(int size=2; size<100; size++)
			{
				using(Font font = new Font(this.fontName, size))
				{
					SizeF textSize = g.MeasureString(this.text, font, new PointF(), format);
					if(textSize.Width > position.Width || textSize.Height > position.Height)
					{
						this.fontSize = size;
						break;
					}
				}
			}

			// The font is disposed in finally. Its family, style and size are passed to AddString,
			// which lays the text into the rectangle with the centred format.
			Font sealFont = new Font(this.fontName, this.fontSize);
			try
			{
				GraphicsPath gPath = new GraphicsPath(FillMode.Winding);
				gPath.AddString(this.text, sealFont.FontFamily, (int)sealFont.Style, sealFont.Size, 
					position, format);

				g.DrawPath(new Pen(this.inkColor), gPath);
				g.FillPath(new SolidBrush(this.inkColor), gPath);
			}
			finally
			{
				if(sealFont!=null)
					sealFont.Dispose();
			}
		}
		#endregion
	}
}
