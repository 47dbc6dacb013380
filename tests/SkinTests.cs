using System;
using System.Reflection;
using System.Xml;
using DORLAVIO.Engine;
using DORLAVIO.Forms;
using Xunit;

namespace Syromex.Tests
{
    public class SkinTests
    {
        [Fact]
        public void ScaledMarginsAreScreenUnitsAndSaveBackUnscaled()
        {
            FieldInfo dpi = typeof(SkinUtils).GetField("PixelsPerInch");
            int saved = (int)dpi.GetValue(null);
            dpi.SetValue(null, 144);
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml("<Padding Left='10' Top='4' Right='0' Bottom='2'/>");
                SkinMargins margins = new SkinMargins(true);
                margins.LoadFromTag(doc.DocumentElement);
                SkinMargins unscaled = new SkinMargins(false);
                unscaled.Load(margins.Left, margins.Top, margins.Right, margins.Bottom, true);
                XmlElement saved2 = doc.CreateElement("Padding");
                margins.SaveToTag(saved2);

                Assert.Equal(new[] { 15, 6, 0, 3 }, new[] { margins.Left, margins.Top, margins.Right, margins.Bottom });
                Assert.Equal(new[] { 10, 4, 0, 2 }, new[] { unscaled.Left, unscaled.Top, unscaled.Right, unscaled.Bottom });
                Assert.Equal("10|4||2", saved2.GetAttribute("Left") + "|" + saved2.GetAttribute("Top") + "|" + saved2.GetAttribute("Right") + "|" + saved2.GetAttribute("Bottom"));
            }
            finally
            {
                dpi.SetValue(null, saved);
            }
        }
    }
}
