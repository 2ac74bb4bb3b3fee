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

        private float axileRatio;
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
    }
}
