/*
 * Describes a sprite-strip animation: how many frames a source image holds, the delay between
 * them, and whether the frames run across or down. GetFrameBounds maps a frame index to that
 * frame's rectangle. The settings round-trip through XML attributes via LoadFromTag and SaveToTag.
 * Assign is the single copy path, shared by the copy constructor and Clone.
 */
using System;
using System.Xml;
using System.Drawing;
using System.ComponentModel;

using DORLAVIO.Forms;
using DORLAVIO.Engine.Design;

namespace DORLAVIO.Engine
{
    // 动画帧描述
    [TypeConverter(typeof(SkinClonableObjectConverter<SkinAnimation>))]
    public class SkinAnimation : ICloneable, ISkinSerialiable
    {
        /// <summary>
        /// Number of frames in the strip; 1 means a still image, and both GetFrameBounds and
        /// IsValid treat that as no animation.
        /// </summary>
        private int _frameCount;
        private int _frameDelay;
        private SkinArrangeDirection _arrange;

        public SkinAnimation()
        {
            _frameCount = 1;
            _frameDelay = 10;
            _arrange = SkinArrangeDirection.Horizontal;
        }

        public SkinAnimation(SkinAnimation Source)
            : this()
        {
            Assign(Source);
        }


        public void Assign(SkinAnimation Source)
        {
            _frameCount = Source._frameCount;
            _frameDelay = Source._frameDelay;
            _arrange = Source._arrange;
        }


        public object Clone()
        {
            return new SkinAnimation(this);
        }

        public bool LoadFromTag(XmlElement Node)
        {
            // Each attribute is read on its own. A missing or unparsable FrameCount or FrameDelay
            // falls back to 1 and 10, the same values the constructor sets, and the method always
            // reports success.
            _frameCount = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "FrameCount"), 1);
            _frameDelay = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "FrameDelay"), 10);

            _arrange = SkinUtils.StrToSkinArrangeDir(SkinUtils.GetXmlNodeAttribute(Node, "Arrange"));
            return true;
        }

        public bool SaveToTag(XmlElement Node)
        {
            // Any count of 1 or more is written; a zero or negative count is left out and reads
            // back as 1 on the next load.
            if (_frameCount >= 1)
            {
                Node.SetAttribute("FrameCount", _frameCount.ToString());
            }

            // A zero delay is omitted and would reload as 10.
            if (_frameDelay != 0)
            {
                Node.SetAttribute("FrameDelay", _frameDelay.ToString());
            }

            // Horizontal is the default arrangement, so only other directions are stored.
            if (_arrange != SkinArrangeDirection.Horizontal)
            {
                Node.SetAttribute("Arrange", _arrange.ToString());
            }

            return true;
        }


        /// <summary>
        /// 获取帧显示区域
        /// </summary>
        public Rectangle GetFrameBounds(int frame, Rectangle sourceRect)
        {
            Rectangle result = sourceRect;

            // Frames sit edge to edge in the source strip, each the size of sourceRect. Frame 0,
            // an out-of-range index, or a single-frame animation returns sourceRect unchanged.
            if (this.FrameCount > 1 && frame >= 0 && frame < FrameCount)
            {
                if (_arrange == SkinArrangeDirection.Horizontal)
                {
                    // Example: sourceRect (0,0,20,16) and frame 2 give (40,0,20,16).
                    result.Offset(sourceRect.Width * frame, 0);
                }
                else
                {
                    // Vertical strips step down by whole frame heights: with height 16, frame 3
                    // moves Y by 48.
                    result.Offset(0, sourceRect.Height * frame);
                }
            }

            return result;
        }



        #region 属性

        // 总帧数
        [DefaultValue(1)]
        public int FrameCount
        {
            get { return _frameCount; }
            set { _frameCount = value; }
        }

        // 帧之间的时间间隔(毫秒)
        [DefaultValue(10)]
        public int FrameDelay
        {
            get { return _frameDelay; }
            set { _frameDelay = value; }
        }

        // 停靠方式
        [DefaultValue(SkinArrangeDirection.Horizontal)]
        public SkinArrangeDirection Arrange
        {
            get { return _arrange; }
            set { _arrange = value; }
        }

        // 是否为有效, 可序列化属性
        [Browsable(false)]
        public bool IsValid
        {
            // Only a strip of two or more frames counts as an animation.
            get { return _frameCount > 1; }
        }

        #endregion

    }
}
