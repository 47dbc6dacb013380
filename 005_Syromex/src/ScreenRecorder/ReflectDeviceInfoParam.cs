/*
 * Holds, read-only, one AirplayClientInfo and the PlayRectType to use with it, both set once by
 * the constructor.
 */
using System.Windows.Forms;
using DORLAVIO.Core;
using DORLAVIO.Localization;

namespace Syromex.ScreenRecorder
{
    /// <summary>
    /// 镜像手机参数
    /// </summary>
    class ReflectDeviceInfoParam
    {
        private AirplayClientInfo clientInfo;
        private PlayRectType playRectType;
        /// <summary>
        /// Stores both values as given, with no null check.
        /// </summary>
        public ReflectDeviceInfoParam(AirplayClientInfo clientInfo, PlayRectType playRectType)
        {
            this.clientInfo = clientInfo;
            this.playRectType = playRectType;
        }

        public AirplayClientInfo ClientInfo
        {
            get
            {
                return this.clientInfo;
            }
        }

        public PlayRectType RectType
        {
            get
            {
                return this.playRectType;
            }
        }
    }
}
