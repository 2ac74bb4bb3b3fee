using System.Drawing;

namespace Sydelia.SimTradeV4.Client.Seal
{
	/// <summary>
	/// 盖章框式样类
	/// </summary>
	public abstract class SealTextLayout
	{
		/// <summary>
		/// 文本
		/// </summary>
		protected string text;
		/// <summary>
		/// 字体名
		/// </summary>
		protected string fontName;
		/// <summary>
		/// 字号
		/// </summary>
		protected int fontSize;
		/// <summary>
		/// 印泥颜色
		/// </summary>
		protected Color inkColor;


		/// <summary>
		/// Subclasses read these properties when drawing; no value is validated here.
		/// </summary>
		public int FontSize
		{
			get{return fontSize;}
			set{fontSize=value;}
		}

		public string FontName
		{
			get{return fontName;}
			set{fontName=value;}
		}

		public string Text
		{
			get{return text;}
			set{text=value;}
		}

		public Color InkColor
		{
			get{return inkColor;}
			set{inkColor=value;}
		}

		/// <param name="g"></param>
		public abstract void Draw(Graphics g);
	}
}
