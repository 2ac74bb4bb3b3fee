/*
 * Draws seal images from templates named by codes such as "C04". Each GetSealCxx builds one or
 * more text layouts (elliptical, rectangular, special financial or personal), sets ink, font, text
 * and geometry, pairs them with a GIF background loaded from the embedded SealResources set, lets
 * a Seal render them, and saves the result to a PNG temp file whose path it returns. GetSeal picks
 * the template from the code, turning the date argument into a simulated yyyyMMdd string for dated
 * templates. Most layouts take their font name from DefaultFont, which is worked out once and
 * cached in a static field.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Resources;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Sydelia.SimTradeV4.Client.Seal
{
    /// <summary>
    /// 印章工厂类
    /// 用于生成得到各种印章控件
    /// </summary>
    public class SealFactory
    {
        /// <summary>
        /// 默认印文字体
        /// </summary>
        private static Font defaultFont = null;


        #region 部分win32方法
        /// <summary>
        /// DefaultFont passes the handle it gets here to Font.FromHfont; a stock object belongs to
        /// the system and is not deleted with DeleteObject.
        /// </summary>
        [DllImport("gdi32.dll")]
        public extern static IntPtr GetStockObject(int nIndex);

        /// <summary>
        /// DefaultFont masks this locale ID with 0x3ff, keeping its low ten bits, the primary
        /// language part, and compares that against 0x11.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern int GetSystemDefaultLCID();
        #endregion


        /// <summary>
        /// Builds a new Font with the same family, style, charset and vertical flag, but in
        /// GraphicsUnit.Point with SizeInPoints as its size, so a font taken from a GDI handle in
        /// another unit comes out in points. The argument is left for the caller to dispose.
        /// </summary>
        internal static Font FontInPoints(Font font)
		{
			return new Font(font.FontFamily, font.SizeInPoints, font.Style, GraphicsUnit.Point, font.GdiCharSet, font.GdiVerticalFont);
		}

		// do not use Control.DefaultFont because it will always be MS Sans Serif 8.25px for backwards compatibility!
		// this routine will get the font height for the GUI and create that font for use in changing default
		// control fonts.
		public static Font DefaultFont 
		{
			// Lazy cache: the first read runs the fallback chain (Japanese UI font, stock GUI
			// font, Tahoma 8, generic sans serif 8) and keeps the first font that builds; later
			// reads return that same instance, so a caller must not dispose it.
			get 
			{
				if (defaultFont == null) 
				{

					// attempt to get the Win32 GUIFont and convert it to a managed font.
					// If we are on Win9x, we may have to use a different approach to get the font.
					if (Environment.OSVersion.Platform == PlatformID.Win32NT &&
						Environment.OSVersion.Version.Major <= 4 && 
						(GetSystemDefaultLCID() & 0x3ff) == 0x11) 
					{ // LANG_JAPANESE
						// Reached only on the NT platform with major version 4 or lower and
						// primary language 0x11; any exception is swallowed and leaves defaultFont
						// null for the stock-font step.
						try
						{
							defaultFont = new Font("MS UI Gothic", 9);
						}
						catch {}
					}

					// Runs whenever the branch above was skipped or failed.
					if (defaultFont == null) 
					{
						IntPtr hFont = GetStockObject(17); // StockFont.DEFAULT_GUI_FONT
						try 
						{
							// An ArgumentException from this conversion lands in the catch below
							// and leaves defaultFont null, which sends control on to the Tahoma
							// step.
							Font fontTmp = Font.FromHfont(hFont);
							defaultFont = FontInPoints(fontTmp);
							// The temporary font is disposed once FontInPoints has produced its
							// point-based replacement.
							fontTmp.Dispose();
						}
						catch(ArgumentException) 
						{
							defaultFont = null;
						}
					}

					// if that didn't work, try using Tahoma
					if (defaultFont == null) 
					{
						try 
						{
							// This Font(string, float) overload sizes in points, so this matches
							// the unit produced by FontInPoints.
							defaultFont = new Font("Tahoma", 8);
						}
						catch(ArgumentException) 
						{
							defaultFont = null;
						}
					}

					// Finally, if all else fails, fallback on using the generic sans-serif FontFamily0
					if (defaultFont == null) 
					{
						// Last resort and not wrapped in a try, so a failure here propagates to
						// the caller of DefaultFont.
						defaultFont = new Font(FontFamily.GenericSansSerif, 8);
					}

				}
				// Either the cached font or the one just built; after the first successful read
				// this getter no longer calls into Win32.
				return defaultFont;
			}
		}



        /// <summary>
        /// 保存印章图片
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private static string SaveSealImage(Image image)
        {
            // GetTempFileName creates a uniquely named empty file in the temp folder; Save then
            // overwrites it with PNG data while the name keeps its .tmp extension. Nothing in this
            // class deletes the file, so the caller that receives the path owns it.
            string tempFile = System.IO.Path.GetTempFileName();

            image.Save(tempFile, ImageFormat.Png);
            return tempFile;
        }

        /// <summary>
        /// 根据印章名称创建印章背景图片
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static Image LoadBackgroundImage(string name)
        {
            // Resources are looked up in the assembly that holds this code, under the
            // SealResources base name.
            ResourceManager manager = new ResourceManager("Sydelia.SimTradeV4.Client.SealResources",
                Assembly.GetExecutingAssembly());

            // The key is the lowercased seal name plus ".gif", so "C04" and "c04" both look up
            // "c04.gif"; the as cast gives null when the entry is missing or isn't an Image.
            return manager.GetObject(name.ToLower()+".gif") as Image;

        }


        #region 模板

        #region 椭圆文字印

        #region C04
        /// <summary>
        /// 椭圆法人印
        /// </summary>
        /// <param name="text">印文</param>
        public static string GetSealC04(string text)
        {
            ////印文布局信息
            EllipticalSealTextLayout textLayout = new EllipticalSealTextLayout();
            textLayout.InkColor = Color.FromArgb(213, 33, 33);
            textLayout.FontName = DefaultFont.Name;
            // Font size 14 is used here and in C24; the other elliptical templates use 10 to 13.
            textLayout.FontSize = 14;
            textLayout.Text = text;
            textLayout.RadiusX = 53;
            textLayout.RadiusY = 53;
            textLayout.AxileRatio = 0.72f;
            // Start 210 and end -30 lie 240 degrees apart, the widest spread among these
            // templates; C05 uses 170 to 10, which is 160 degrees apart.
            textLayout.StartAngle = 210;
            textLayout.EndAngle = -30;
            textLayout.OriginalX = 56f;
            textLayout.OriginalY = 56f;


            //构造印章
            Seal seal = new Seal();
            // The background resource is named by the template code, so each template depends on
            // its own GIF being present in SealResources.
            seal.BackgroundImage = LoadBackgroundImage("C04");
            seal.Add(textLayout);
            // GenerateImage renders the background and the added layouts; the image then goes to a
            // new temp PNG whose path is returned.
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C04

        #region C05
        /// <summary>
        /// 椭圆合同专用印
        /// </summary>
        /// <param name="text">印文</param>
        public static string GetSealC05(string text)
        {
            ////印文布局信息
            EllipticalSealTextLayout textLayout = new EllipticalSealTextLayout();
            textLayout.InkColor = Color.FromArgb(213, 33, 33);
            textLayout.FontName = DefaultFont.Name;
            // Shares C04's radius 53 and center 56,56 but uses font 13, ratio 0.78 and the
            // narrower 170 to 10 angles.
            textLayout.FontSize = 13;
            textLayout.Text = text;
            textLayout.RadiusX = 53;
            textLayout.RadiusY = 53;
            textLayout.AxileRatio = 0.78f;
            textLayout.StartAngle = 170;
            textLayout.EndAngle = 10;
            textLayout.OriginalX = 56f;
            textLayout.OriginalY = 56f;


            //构造印章
            Seal seal = new Seal();
            seal.BackgroundImage = LoadBackgroundImage("C05");
            seal.Add(textLayout);
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C05

        #region C06
        /// <summary>
        /// 椭圆财务专用印
        /// </summary>
        /// <param name="text">印文</param>
        /// <param name="date">日期</param>
        public static string GetSealC06(string text, string date)
        {
            ////印文布局信息
            EllipticalSealTextLayout textLayout = new EllipticalSealTextLayout();
            textLayout.InkColor = Color.FromArgb(213, 33, 33);
            textLayout.FontName = DefaultFont.Name;
            textLayout.FontSize = 12;
            textLayout.Text = text;
            // Unlike C04 and C05 the two radii differ, 61 against 42; the center 64,45 is each
            // radius plus 3.
            textLayout.RadiusX = 61;
            textLayout.RadiusY = 42;
            textLayout.AxileRatio = 0.78f;
            textLayout.StartAngle = 170;
            textLayout.EndAngle = 10;
            textLayout.OriginalX = 64f;
            textLayout.OriginalY = 45f;

            ////编辑文字布局信息
            RectangularSealTextLayout dateTextLayout = new RectangularSealTextLayout();
            dateTextLayout.InkColor = Color.FromArgb(213, 33, 33);
            dateTextLayout.FontName = DefaultFont.Name;
            dateTextLayout.FontSize = 10;
            dateTextLayout.Text = date;
            // The date box spans x 33 to 94 and y 40 to 56; GetSeal has already formatted the date
            // string as eight yyyyMMdd digits.
            dateTextLayout.Position = new Rectangle(33, 40, 61, 16);


            //构造印章
            Seal seal = new Seal();
            seal.BackgroundImage = LoadBackgroundImage("C06");
            seal.Add(textLayout);
            seal.Add(dateTextLayout);
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C06

        #region C07
        /// <summary>
        /// 椭圆法定代表人印
        /// </summary>
        /// <param name="text"></param>
        /// <param name="date"></param>
        public static string GetSealC07(string text, string date)
        {
            ////印文布局信息
            EllipticalSealTextLayout textLayout = new EllipticalSealTextLayout();
            textLayout.InkColor = Color.FromArgb(213, 33, 33);
            textLayout.FontName = DefaultFont.Name;
            textLayout.FontSize = 12;
            textLayout.Text = text;
            // Radius 47 with center 50,50; C08 and C09 reuse this circle.
            textLayout.RadiusX = 47;
            textLayout.RadiusY = 47;
            textLayout.AxileRatio = 0.78f;
            textLayout.StartAngle = 160;
            textLayout.EndAngle = 20;
            textLayout.OriginalX = 50f;
            textLayout.OriginalY = 50f;

            ////编辑文字布局信息
            RectangularSealTextLayout dateTextLayout = new RectangularSealTextLayout();
            dateTextLayout.InkColor = Color.FromArgb(213, 33, 33);
            dateTextLayout.FontName = DefaultFont.Name;
            dateTextLayout.FontSize = 10;
            dateTextLayout.Text = date;
            // The date box spans x 18 to 84 and y 36 to 56.
            dateTextLayout.Position = new Rectangle(18, 36, 66, 20);


            //构造印章
            Seal seal = new Seal();
            seal.BackgroundImage = LoadBackgroundImage("C07");
            seal.Add(textLayout);
            seal.Add(dateTextLayout);
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C07

        #region C08
        /// <summary>
        /// 椭圆合同章
        /// </summary>
        /// <param name="text">印文</param>
        public static string GetSealC08(string text)
        {
            ////印文布局信息
            EllipticalSealTextLayout textLayout = new EllipticalSealTextLayout();
            textLayout.InkColor = Color.FromArgb(213, 33, 33);
            textLayout.FontName = DefaultFont.Name;
            textLayout.FontSize = 13;
            textLayout.Text = text;
            // Same circle and ratio as C07 but font 13, 210 to -30 angles and no date layout.
            textLayout.RadiusX = 47;
            textLayout.RadiusY = 47;
            textLayout.AxileRatio = 0.78f;
            textLayout.StartAngle = 210;
            textLayout.EndAngle = -30;
            textLayout.OriginalX = 50f;
            textLayout.OriginalY = 50f;


            //构造印章
            Seal seal = new Seal();
            seal.BackgroundImage = LoadBackgroundImage("C08");
            seal.Add(textLayout);
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C08

        #region C09
        /// <summary>
        /// 椭圆财务专用印
        /// </summary>
        /// <param name="text">印文</param>
        /// <param name="date">日期</param>
        public static string GetSealC09(string text, string date)
        {
            ////印文布局信息
            EllipticalSealTextLayout textLayout = new EllipticalSealTextLayout();
            textLayout.InkColor = Color.FromArgb(213, 33, 33);
            textLayout.FontName = DefaultFont.Name;
            textLayout.FontSize = 12;
            textLayout.Text = text;
            // The elliptical settings match C07 exactly; only the date rectangle and the
            // background resource differ.
            textLayout.RadiusX = 47;
            textLayout.RadiusY = 47;
            textLayout.AxileRatio = 0.78f;
            textLayout.StartAngle = 160;
            textLayout.EndAngle = 20;
            textLayout.OriginalX = 50f;
            textLayout.OriginalY = 50f;

            ////编辑文字布局信息
            RectangularSealTextLayout dateTextLayout = new RectangularSealTextLayout();
            dateTextLayout.InkColor = Color.FromArgb(213, 33, 33);
            dateTextLayout.FontName = DefaultFont.Name;
            dateTextLayout.FontSize = 10;
            dateTextLayout.Text = date;
            // The date box spans x 24 to 79 and y 34 to 57.
            dateTextLayout.Position = new Rectangle(24, 34, 55, 23);


            //构造印章
            Seal seal = new Seal();
            seal.BackgroundImage = LoadBackgroundImage("C09");
            seal.Add(textLayout);
            seal.Add(dateTextLayout);
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C09

        #region C10
        /// <summary>
        /// 椭圆业务章
        /// </summary>
        /// <param name="text">印文</param>
        /// <param name="date">日期</param>
        public static string GetSealC10(string text, string date)
        {
            ////编辑文字布局信息
            RectangularSealTextLayout textLayout = new RectangularSealTextLayout();
            // Despite its summary this template has no elliptical layout: the text goes in an
            // upper rectangle spanning x 16 to 98 and the date in a smaller one beneath it at font
            // size 9.
            textLayout.InkColor = Color.FromArgb(213, 33, 33);
            textLayout.FontName = DefaultFont.Name;
            textLayout.FontSize = 12;
            textLayout.Text = text;
            textLayout.Position = new Rectangle(16, 12, 82, 18);

            ////编辑日期文字布局信息
            RectangularSealTextLayout dateTextLayout = new RectangularSealTextLayout();
            dateTextLayout.InkColor = Color.FromArgb(213, 33, 33);
            dateTextLayout.FontName = DefaultFont.Name;
            dateTextLayout.FontSize = 9;
            dateTextLayout.Text = date;
            dateTextLayout.Position = new Rectangle(32, 34, 51, 16);


            //构造印章
            Seal seal = new Seal();
            seal.BackgroundImage = LoadBackgroundImage("C10");
            seal.Add(textLayout);
            seal.Add(dateTextLayout);
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C10

        #endregion

        #region 单行印

        #region C22
        /// <summary>
        /// 条形磁码印
        /// </summary>
        /// <param name="text1">公司名称</param>
        /// <param name="text2">印章编号</param>
        public static string GetSealC22(string text1, string text2)
        {
            ////编辑文字布局信息
            RectangularSealTextLayout textLayout1 = new RectangularSealTextLayout();
            // Blue ink and fixed font names instead of DefaultFont; this and the next layout are
            // both 360 wide and sit one above the other.
            textLayout1.InkColor = Color.FromArgb(0, 0, 255);
            textLayout1.FontName = "Arial Narrow";
            textLayout1.FontSize = 9;
            textLayout1.Text = text1;
            textLayout1.Position = new Rectangle(0, 0, 360, 30);

            ////编辑文字布局信息
            RectangularSealTextLayout textLayout2 = new RectangularSealTextLayout();
            textLayout2.InkColor = Color.FromArgb(0, 0, 255);
            textLayout2.FontName = "Miss";
            textLayout2.FontSize = 28;
            textLayout2.Text = text2;
            // Starts at y 30, where the first band ends, so the two bands do not overlap.
            textLayout2.Position = new Rectangle(0, 30, 360, 55);

            ////构造印章
            Seal seal = new Seal();
            seal.BackgroundImage = LoadBackgroundImage("C22");
            seal.Add(textLayout1);
            seal.Add(textLayout2);
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C22

        #endregion

        #region 上下文字印

        #region C23
        /// <summary>
        /// 椭圆法定代表人印
        /// </summary>
        /// <param name="text"></param>
        public static string GetSealC23(string text, string text2, string text3)
        {
            ////编辑椭圆文字布局信息
            EllipticalSealTextLayout textLayout = new EllipticalSealTextLayout();
            textLayout.InkColor = Color.FromArgb(213, 33, 33);
            textLayout.FontName = DefaultFont.Name;
            // Flatter ellipse, radii 55 and 38, centered at 56,43; its 190 to -10 angles span 200
            // degrees.
            textLayout.FontSize = 11;
            textLayout.Text = text;
            textLayout.RadiusX = 55;
            textLayout.RadiusY = 38;
            textLayout.AxileRatio = 0.80f;
            textLayout.StartAngle = 190;
            textLayout.EndAngle = -10;
            textLayout.OriginalX = 56f;
            textLayout.OriginalY = 43f;

            ////文字上下布局信息
            RectangularSealTextLayout textUpLayout = new RectangularSealTextLayout();
            textUpLayout.InkColor = Color.FromArgb(213, 33, 33);
            textUpLayout.FontName = "Miss";
            textUpLayout.FontSize = 28;
            // GetSeal passes its date argument here, so this upper line shows whatever string
            // arrives as the date.
            textUpLayout.Text = text2;
            textUpLayout.Position = new Rectangle(15, 30, 83, 17);

            ////文字上下布局信息
            RectangularSealTextLayout textDownLayout = new RectangularSealTextLayout();
            textDownLayout.InkColor = Color.FromArgb(213, 33, 33);
            textDownLayout.FontName = "Miss";
            textDownLayout.FontSize = 28;
            // GetSeal fills this lower line from its text1 argument.
            textDownLayout.Text = text3;
            textDownLayout.Position = new Rectangle(15, 40, 83, 17);


            //构造印章
            Seal seal = new Seal();
            seal.BackgroundImage = LoadBackgroundImage("C23");
            seal.Add(textLayout);
            seal.Add(textUpLayout);
            seal.Add(textDownLayout);
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C23

        #region C24
        /// <summary>
        /// 椭圆法人印
        /// </summary>
        /// <param name="text">印文</param>
        public static string GetSealC24(string text)
        {
            ////印文布局信息
            EllipticalSealTextLayout textLayout = new EllipticalSealTextLayout();
            // Every value matches C04; only the background resource C24 differs.
            textLayout.InkColor = Color.FromArgb(213, 33, 33);
            textLayout.FontName = DefaultFont.Name;
            textLayout.FontSize = 14;
            textLayout.Text = text;
            textLayout.RadiusX = 53;
            textLayout.RadiusY = 53;
            textLayout.AxileRatio = 0.72f;
            textLayout.StartAngle = 210;
            textLayout.EndAngle = -30;
            textLayout.OriginalX = 56f;
            textLayout.OriginalY = 56f;


            //构造印章
            Seal seal = new Seal();
            seal.BackgroundImage = LoadBackgroundImage("C24");
            seal.Add(textLayout);
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C24

        #endregion


        #region 小红印

        #region C17
        /// <summary>
        /// 椭圆法人印
        /// </summary>
        /// <param name="text">印文</param>
        public static string GetSealC17(string text)
        {
            ////印文布局信息
            EllipticalSealTextLayout textLayout = new EllipticalSealTextLayout();
            textLayout.InkColor = Color.FromArgb(213, 33, 33);
            textLayout.FontName = DefaultFont.Name;
            textLayout.FontSize = 10;
            textLayout.Text = text;
            // Smallest circle: radius 40 with center 41,41 and font size 10.
            textLayout.RadiusX = 40;
            textLayout.RadiusY = 40;
            textLayout.AxileRatio = 0.72f;
            textLayout.StartAngle = 210;
            textLayout.EndAngle = -30;
            textLayout.OriginalX = 41f;
            textLayout.OriginalY = 41f;


            //构造印章
            Seal seal = new Seal();
            seal.BackgroundImage = LoadBackgroundImage("C17");
            seal.Add(textLayout);
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C17

        #endregion


        #region 专用印

        #region C25
        /// <summary>
        /// 椭圆法人印
        /// </summary>
        /// <param name="text1">公司名称</param>
        /// <param name="text2">印章编号</param>
        /// <param name="text3">签名者ID</param>
        public static string GetSealC25(string text1, string text2, string text3)
        {
            ////编辑文字布局信息
            RectangularSealTextLayout textLayout1 = new RectangularSealTextLayout();
            // Three blue bands 360 wide stacked at y 0, 20 and 40; only the first uses
            // DefaultFont.
            textLayout1.InkColor = Color.FromArgb(0, 0, 255);
            textLayout1.FontName = DefaultFont.Name;
            textLayout1.FontSize = 9;
            textLayout1.Text = text1;
            textLayout1.Position = new Rectangle(0, 0, 360, 26);

            ////编辑文字布局信息
            RectangularSealTextLayout textLayout2 = new RectangularSealTextLayout();
            textLayout2.InkColor = Color.FromArgb(0, 0, 255);
            textLayout2.FontName = "Arial Narrow";
            textLayout2.FontSize = 9;
            textLayout2.Text = text2;
            textLayout2.Position = new Rectangle(0, 20, 360, 26);

            ////编辑文字布局信息
            RectangularSealTextLayout textLayout3 = new RectangularSealTextLayout();
            textLayout3.InkColor = Color.FromArgb(0, 0, 255);
            textLayout3.FontName = "Miss";
            textLayout3.FontSize = 24;
            textLayout3.Text = text3;
            // The last band is the tallest, 50 high, for the size 24 text.
            textLayout3.Position = new Rectangle(0, 40, 360, 50);

            ////构造印章
            Seal seal = new Seal();
            seal.BackgroundImage = LoadBackgroundImage("C25");
            seal.Add(textLayout1);
            seal.Add(textLayout2);
            seal.Add(textLayout3);
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C25

        #region C26
        /// <summary>
        /// 椭圆法定代表人
        /// </summary>
        /// <param name="text">印文</param>
        public static string GetSealC26(string text)
        {
            ////印文布局信息
            EllipticalSealTextLayout textLayout = new EllipticalSealTextLayout();
            textLayout.InkColor = Color.FromArgb(213, 33, 33);
            textLayout.FontName = DefaultFont.Name;
            textLayout.FontSize = 11;
            textLayout.Text = text;
            // Radii 50 and 34 with center 56,43; C28 repeats every one of these values.
            textLayout.RadiusX = 50;
            textLayout.RadiusY = 34;
            textLayout.AxileRatio = 0.82f;
            textLayout.StartAngle = 210;
            textLayout.EndAngle = -30;
            textLayout.OriginalX = 56f;
            textLayout.OriginalY = 43f;


            //构造印章
            Seal seal = new Seal();
            seal.BackgroundImage = LoadBackgroundImage("C26");
            seal.Add(textLayout);
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C26

        #region C27
        /// <summary>
        /// 银行财务专用印
        /// </summary>
        /// <param name="text">公司名称</param>
        /// <param name="text2">签名者name</param>
        public static string GetSealC27(string text, string text2)
        {
            ////特殊银行印章布局信息
            SpecialFinancialSealTextLayout textLayout = new SpecialFinancialSealTextLayout();
            // A different red from the other templates, and a fixed font name instead of
            // DefaultFont.
            textLayout.InkColor = Color.FromArgb(228, 24, 31);
            textLayout.FontName = "黑体";
            textLayout.FontSize = 9;
            textLayout.Text = text;
            // The two layouts sit side by side: this box covers x 4 to 91, the personal box x 113
            // to 171.
            textLayout.Position = new Rectangle(4, 4, 87, 80);

            ////私人印章布局信息
            PersonalSealTextLayout textLayout2 = new PersonalSealTextLayout();
            textLayout2.InkColor = Color.FromArgb(228, 24, 31);
            textLayout2.FontName = "黑体";
            textLayout2.FontSize = 9;
            // GetSeal passes its date argument here as the signer's name.
            textLayout2.Text = text2;
            textLayout2.Position = new Rectangle(113, 20, 58, 48);

            ////构造印章
            Seal seal = new Seal();
            seal.BackgroundImage = LoadBackgroundImage("C27");
            seal.Add(textLayout);
            seal.Add(textLayout2);
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C27

        #region C28
        /// <summary>
        /// 椭圆法定代表人
        /// </summary>
        /// <param name="text">印文</param>
        public static string GetSealC28(string text)
        {
            ////印文布局信息
            EllipticalSealTextLayout textLayout = new EllipticalSealTextLayout();
            textLayout.InkColor = Color.FromArgb(213, 33, 33);
            textLayout.FontName = DefaultFont.Name;
            textLayout.FontSize = 11;
            textLayout.Text = text;
            // Same values as C26; only the background resource C28 differs.
            textLayout.RadiusX = 50;
            textLayout.RadiusY = 34;
            textLayout.AxileRatio = 0.82f;
            textLayout.StartAngle = 210;
            textLayout.EndAngle = -30;
            textLayout.OriginalX = 56f;
            textLayout.OriginalY = 43f;


            //构造印章
            Seal seal = new Seal();
            seal.BackgroundImage = LoadBackgroundImage("C28");
            seal.Add(textLayout);
            return SaveSealImage(seal.GenerateImage());
        }
        #endregion C28

        #endregion 

        #endregion

        /// <summary>
        /// 椭圆图章方法，暂不支持年月日矩形印
        /// </summary>
        /// <param name="sealName">印章名称</param>
        /// <param name="text">修改印文字符串</param>
        /// <param name="date">修改日期字符串</param>
        /// <param name="text1">修改印文1字符串</param>
        /// <returns></returns>
        public static string GetSeal(string sealName, string text, string date, string text1)
        {
            #region switch
            // Matching is case-sensitive: "C04" reaches its template, while "c04" falls to default
            // and yields only the bare background image.
            switch (sealName)
            {
                #region C04
                case "C04":
                    {
                        return GetSealC04(text);
                    }
                #endregion C04
                #region C05
                case "C05":
                    {
                        return GetSealC05(text);
                    }
                #endregion C05
                #region C06
                case "C06":
                    {
                        // C06, C07, C09 and C10 convert the date the same way: a string that
                        // parses as Int64 is taken as DateTime ticks, and anything else, or ticks
                        // out of range, is passed to DateTime.Parse. A null or unparsable date
                        // ends in an exception from DateTime.Parse that escapes this method.
                        DateTime dtime;

                        try
                        {
                            dtime = new DateTime(Int64.Parse(date));
                        }
                        catch
                        {
                            dtime = DateTime.Parse(date);
                        }

                        // The parsed time goes through TimeMachine's simulated clock before
                        // formatting, so the seal shows the simulated date as year, month and day
                        // digits.
                        string newDate = Sydelia.SimTradeV4.Common.Utility.TimeMachine.Instance.GetSimTime(dtime).ToString("yyyyMMdd");
                        return GetSealC06(text, newDate);
                    }
                #endregion C06
                #region C07
                case "C07":
                    {
                        DateTime dtime;

                        try
                        {
                            dtime = new DateTime(Int64.Parse(date));
                        }
                        catch
                        {
                            dtime = DateTime.Parse(date);
                        }

                        // Same conversion as C06, feeding the C07 layout.
                        string newDate = Sydelia.SimTradeV4.Common.Utility.TimeMachine.Instance.GetSimTime(dtime).ToString("yyyyMMdd");
                        return GetSealC07(text, newDate);
                    }
                #endregion C07
                #region C08
                case "C08":
                    {
                        return GetSealC08(text);
                    }
                #endregion C08
                #region C09
                case "C09":
                    {
                        DateTime dtime;

                        try
                        {
                            dtime = new DateTime(Int64.Parse(date));
                        }
                        catch
                        {
                            dtime = DateTime.Parse(date);
                        }

                        // Same conversion again, for the C09 date box.
                        string newDate = Sydelia.SimTradeV4.Common.Utility.TimeMachine.Instance.GetSimTime(dtime).ToString("yyyyMMdd");
                        return GetSealC09(text, newDate);
                    }
                #endregion C09
                #region C10
                case "C10":
                    {
                        DateTime dtime;

                        try
                        {
                            dtime = new DateTime(Int64.Parse(date));
                        }
                        catch
                        {
                            dtime = DateTime.Parse(date);
                        }

                        // Same conversion again, for the lower rectangle of C10.
                        string newDate = Sydelia.SimTradeV4.Common.Utility.TimeMachine.Instance.GetSimTime(dtime).ToString("yyyyMMdd");
                        return GetSealC10(text, newDate);
                    }
                #endregion C10
                #region C23
                case "C23":
                    {
                        // C23 takes date as its upper line and text1 as its lower line, unparsed.
                        return GetSealC23(text, date, text1);
                    }
                #endregion C23
                #region C24
                case "C24":
                    {
                        return GetSealC24(text);
                    }
                #endregion C24
                #region C26
                case "C26":
                    {
                        return GetSealC26(text);
                    }
                #endregion C26
                #region C27
                case "C27":
                    {
                        // The date argument goes in unchanged as the signer name for the personal
                        // part of the seal.
                        return GetSealC27(text, date);
                    }
                #endregion C27
                #region C28
                case "C28":
                    {
                        return GetSealC28(text);
                    }
                #endregion C28
                #region C22
                case "C22":
                    {
                        // Here date becomes the second, seal-number band, used as plain text.
                        return GetSealC22(text, date);
                    }
                #endregion C22
                #region C25
                case "C25":
                    {
                        // C25 uses all three strings: text, then date as the middle band, then
                        // text1 as the bottom band.
                        return GetSealC25(text, date, text1);
                    }
                #endregion C25
                #region C17
                case "C17":
                    {
                        return GetSealC17(text);
                    }
                #endregion C17

                #region 默认
                default:
                    {
                        // Any other name, C04 in another case included, saves the plain background
                        // looked up under the lowercased name, with no text drawn.
                        return SaveSealImage(LoadBackgroundImage(sealName));
                    }
                #endregion
            }
            #endregion select
        }
    }
}
