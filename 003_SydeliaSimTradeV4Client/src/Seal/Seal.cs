/*
 * Renders a seal by copying the background image and drawing each registered text layout onto the
 * copy in insertion order, so later layouts paint over earlier ones.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Sydelia.SimTradeV4.Client.Seal
{
	public class Seal
	{
		private Image backgroundImage;
		private ArrayList sealTextLayouts;

		public Image BackgroundImage
		{
			set
			{
				backgroundImage = value;
			}
		}

		public Seal()
		{
			sealTextLayouts = new ArrayList();
		}

		public void Add(SealTextLayout layout)
		{
			// Layouts already present, as judged by ArrayList.Contains, are not added again.
			if (!sealTextLayouts.Contains(layout))
			{
				sealTextLayouts.Add(layout);
			}
		}

		public void Remove(SealTextLayout layout)
		{
			sealTextLayouts.Remove(layout);
		}

		//在背景图上绘制所有印章文字
		public Image GenerateImage()
		{
			// BackgroundImage must be assigned first; drawing happens on a new bitmap, so the
			// source image is left unchanged.
			Bitmap image = new Bitmap(backgroundImage);
			Graphics graphics = Graphics.FromImage(image);
			graphics.CompositingQuality = CompositingQuality.HighQuality;
			graphics.SmoothingMode = SmoothingMode.HighQuality;
			foreach (SealTextLayout layout in sealTextLayouts)
			{
				layout.Draw(graphics);
			}
			return image;
		}
	}
}
