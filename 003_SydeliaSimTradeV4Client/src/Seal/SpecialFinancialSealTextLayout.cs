/*
 * Draws the seal text centred in the Position rectangle, without wrapping or clipping, in the ink
 * colour. The font size is found by measuring the text at point sizes 2 to 99. The text is then
 * drawn and filled as a path.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.CompanyAdmin;

namespace Sydelia.SimTradeV4.Client.Seal
{
	/// <summary>
	/// Special financial seal text layout
	/// </summary>
	public class SpecialFinancialSealTextLayout : SealTextLayout
	{
		/// <summary>
		/// Position
		/// </summary>
		private Rectangle position;
		
		#region public properties
		
		/// <summary>
		/// Position
		/// </summary>
		public Rectangle Position
		{
			set { position = value; }
			get 
			{
				return position;
			}
		}
		
		#endregion
		
		public override void Draw(Graphics g)
		{
			{
				// Resetting the transform to identity puts the path at the rectangle's own
				// coordinates, whatever transform the caller left on g.
				Matrix m = new Matrix();
				m.Reset();
				g.Transform = m;

				// 20 is kept only if no size from 2 to 99 makes the text overflow the rectangle.
				this.fontSize = 20;
				StringFormat strFormat = new StringFormat();
				strFormat.Alignment = StringAlignment.Center;
				strFormat.LineAlignment = StringAlignment.Center;
				strFormat.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

				// fontSize becomes the first size at which the measured text is wider or taller
				// than the rectangle. For example, if size 14 fits and size 15 is too wide,
				// fontSize is 15.
				for (int i = 2; i < 100; i++)
				{
					using (Font font = new Font(fontName, i))
					{
						SizeF size = g.MeasureString(this.text, font, new PointF(), strFormat);
						if (size.Width > position.Width || size.Height > position.Height)
						{
							fontSize = i;
							break;
						}
					}
				}

				using (Font font = new Font(fontName, fontSize))
				{

					// Begin path
					GraphicsPath gp = new GraphicsPath(FillMode.Winding);
					gp.AddString(this.text, font.FontFamily, (int) font.Style, font.Size, this.position, strFormat);
					// Stroking and then filling the same path in one colour gives solid glyphs
					// with a one-pen-width outline.
					g.DrawPath(new Pen(inkColor), gp);
					g.FillPath(new SolidBrush(inkColor), gp);
				}
			}

		}
	}
}
