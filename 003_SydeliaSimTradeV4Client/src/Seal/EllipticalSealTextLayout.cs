/*
 * Draws a line of seal text along an elliptical arc. The radii, centre, arc angles and horizontal
 * squeeze are plain properties that the caller sets before Draw. Draw places each character of the
 * inherited text with its own transform, using the inherited font name, size and ink colour.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.Seal
{
	/// <summary>
	/// SealTextLayout 的摘要说明。
	/// </summary>
    public class EllipticalSealTextLayout : SealTextLayout
    {
		#region ========== 字段 ==========

        private int radiusX;
        private int radiusY;

        /// <summary>
        /// Width factor applied along each character's own horizontal axis: 1 keeps the glyph and
        /// 0.5 halves its width. It defaults to 0, which would draw zero-width characters, so it
        /// must be set.
        /// </summary>
        private float axileRatio;
        /// <summary>
        /// Angles are in degrees. When StartAngle is larger than EndAngle the text runs clockwise,
        /// so 150 to 30 goes left to right across the top.
        /// </summary>
        private float startAngle;
        private float endAngle;
        private float originalX;
        private float originalY;

        #endregion ========== 字段 ==========

        #region ========== 属性 ==========

        public int RadiusX
        {
            get { return radiusX; }
            set { radiusX = value; }
        }
        public int RadiusY
        {
            get { return radiusY; }
            set { radiusY = value; }
        }

        public float AxileRatio
        {
            get { return axileRatio; }
            set { axileRatio = value; }
        }

        public float StartAngle
        {
            get { return startAngle; }
            set { startAngle = value; }
        }
        public float EndAngle
        {
            get { return endAngle; }
            set { endAngle = value; }
        }

        public float OriginalX
        {
            get { return originalX; }
            set { originalX = value; }
        }

        public float OriginalY
        {
            get { return originalY; }
            set { originalY = value; }
        }
        #endregion ========== 属性 ==========

        /// <summary>
        /// Lays the characters out one by one along the ellipse round (OriginalX, OriginalY), from
        /// StartAngle to EndAngle in degrees (90 is the top), each turned to face outwards and
        /// narrowed to AxileRatio of its width.
        /// </summary>
        public override void Draw(Graphics g)
        {
            if (this.text == null || this.text.Length == 0)
                return;

            int count = this.text.Length;
            // A single character sits in the middle of the arc.
            float step = count > 1 ? (this.endAngle - this.startAngle) / (count - 1) : 0;
            // Example: three characters from 150 to 30 give a step of -60 and angles 150, 90 and
            // 30, so the middle character sits at the top point (OriginalX, OriginalY - RadiusY).
            float firstAngle = count > 1 ? this.startAngle : (this.startAngle + this.endAngle) / 2;

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Near;
            format.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

            using (Font font = new Font(this.fontName, this.fontSize))
            using (SolidBrush brush = new SolidBrush(this.inkColor))
            {
                for (int i = 0; i < count; i++)
                {
                    float angle = firstAngle + step * i;
                    double radian = angle * Math.PI / 180;
                    // The top of each character touches the ellipse; y grows downwards.
                    Matrix m = new Matrix();
                    m.Translate(this.originalX + (float)(this.radiusX * Math.Cos(radian)),
                        this.originalY - (float)(this.radiusY * Math.Sin(radian)));
                    // Rotating by 90 - angle leaves the character upright at the top (angle 90),
                    // and at angle 150 tilts it by -60 degrees so it leans left.
                    m.Rotate(90 - angle);
                    // Matrix calls prepend by default, so the scale acts first in the character's
                    // own frame, then the rotation, then the translation; the squeeze therefore
                    // follows each glyph's tilt.
                    m.Scale(this.axileRatio, 1);
                    // Assigning Transform replaces any transform the caller had set, and the final
                    // ResetTransform leaves the identity rather than restoring it.
                    g.Transform = m;
                    g.DrawString(this.text[i].ToString(), font, brush, 0, 0, format);
                }
            }
            g.ResetTransform();
        }
    }
}
