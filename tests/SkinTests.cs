/*
 * Writes throwaway skin folders to disk and checks the skin engine against them. The checks cover
 * reading an item's margins, colours and slices, skin helpers moving to a new item name, drawing a
 * slice with a key colour, and SkinForm reporting window state changes from WM_SIZE. Every
 * SkinFolder image has red left columns and blue right columns, so pixel checks can tell which
 * half was drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using DORLAVIO.Ctrls;
using DORLAVIO.Engine;
using DORLAVIO.Forms;
using Xunit;

namespace Syromex.Tests
{
    public class SkinTests
    {
        /// <summary>
        /// A skin folder with a 4x2 Panel.png, red with a blue right half, and one file per
        /// named item drawing from it.
        /// </summary>
        static string SkinFolder(string itemBody, params string[] names)
        {
            // A random parent folder makes each call's skin folder new and empty.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Blue");
            Directory.CreateDirectory(dir);
            using (Bitmap image = new Bitmap(4, 2))
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.Clear(Color.Red);
                    // Filling from x=2 with width 2 turns columns 2 and 3 blue, leaving columns 0
                    // and 1 red.
                    g.FillRectangle(Brushes.Blue, 2, 0, 2, 2);
                }
                image.Save(Path.Combine(dir, "Panel.png"), System.Drawing.Imaging.ImageFormat.Png);
            }
            foreach (string name in names)
                File.WriteAllText(Path.Combine(dir, name + ".xml"),
                    "<Skin><Item Name='" + name + "'><Graphic Name='Panel.png'/>" + itemBody + "</Item></Skin>");
            return dir;
        }

        [Fact]
        public void SkinEngineLoadsAnItemWithItsMarginsColoursAndSlices()
        {
            // The state rectangle covers the whole 4x2 image, and the slice rectangle 2,0,2,2
            // covers only the blue half.
            string dir = SkinFolder(
                "<Part id='0'><Font Color='#00FF00'/><State Left='0' Top='0' Width='4' Height='2'>" +
                "<Margins Left='1' Top='2' Right='3'/><Color>#FF0000</Color></State></Part>" +
                "<Slice Id='right' rect='2,0,2,2'/>", "Panel");

            Assert.True(SkinEngine.ChangeSkin(dir));
            SkinItemState state = SkinEngine.LoadSkinPart("Panel").GetSkinState(0);
            Bitmap slice = SkinEngine.GetSkinItem("Panel").GetSlice("right").GetImageSlice();

            // Bottom is not given in the XML and is expected to read as 0.
            Assert.Equal(new[] { 1, 2, 3, 0 }, new[] { state.Margins.Left, state.Margins.Top, state.Margins.Right, state.Margins.Bottom });
            // Colours are compared by ToArgb because Color equality also compares whether a colour
            // is named, so Color.Red would not equal FromArgb(255, 0, 0).
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), state.BackColor.ToArgb());
            Assert.Equal(Color.FromArgb(0, 255, 0).ToArgb(), state.ForeColor.ToArgb());
            Assert.Equal(new Size(2, 2), slice.Size);
            // Pixel (0,1) of the slice is image column 2, which is blue.
            Assert.Equal(Color.Blue.ToArgb(), slice.GetPixel(0, 1).ToArgb());
        }

        [Fact]
        public void ASkinHelperGivenANewNameLoadsItEvenWhenAHandlerReloadsOnTheChange()
        {
            // Both items get the same body, so only the owner name shows which item a helper ended
            // up on.
            Assert.True(SkinEngine.ChangeSkin(SkinFolder("<Part id='0'><State Left='0' Top='0' Width='4' Height='2'/></Part>", "First", "Second")));
            var helper = new GControlSkinHelper(null, "First");
            var smart = new GSmartSkinHelper(null, "First");
            // Each handler reloads with no name from inside the change, and the asserts require
            // the final part to still be Second's.
            helper.SkinChanged += (s, e) => helper.LoadSkin();
            smart.SkinChanged += (s, e) => smart.LoadSkin();
            Assert.True(helper.LoadSkin() && smart.LoadSkin());

            helper.LoadSkin("Second");
            smart.LoadSkin("Second");

            Assert.Equal("Second", helper.SkinPart.Owner.Name);
            Assert.Equal("Second", smart.SkinPart.Owner.Name);
        }

        [Fact]
        public void AMaskedSliceLetsTheCanvasShowThroughItsKeyColour()
        {
            // The key colour is the blue of the right half.
            Assert.True(SkinEngine.ChangeSkin(SkinFolder("<Slice Id='all' rect='0,0,4,2' TransparentColor='#0000FF'/>", "Panel")));
            using (Bitmap canvas = new Bitmap(4, 2))
            {
                using (Graphics g = Graphics.FromImage(canvas))
                {
                    g.Clear(Color.Green);
                    SkinEngine.LoadSkinItem("Panel").GetSlice("all").Draw(g, new Rectangle(0, 0, 4, 2), 255);
                }
                // The red left half is drawn, while the blue right half is keyed out, so the green
                // canvas shows at (3,1).
                Assert.Equal(Color.Red.ToArgb(), canvas.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Green.ToArgb(), canvas.GetPixel(3, 1).ToArgb());
            }
        }

        [Fact]
        public void SkinFormRaisesWindowStateChangedWithOldAndNewState()
        {
            // These are the standard Win32 values of WM_SIZE and of its wParam codes.
            const int WM_SIZE = 0x0005, SIZE_RESTORED = 0, SIZE_MINIMIZED = 1;
            var changes = new List<string>();
            using (SkinForm form = new SkinForm())
            {
                form.WindowStateChanged += (s, e) => changes.Add(e.OldState + ">" + e.NewState);
                // Perform delivers the message straight to the window procedure, so minimize and
                // then restore yield the two transitions in that order.
                form.Perform(WM_SIZE, (IntPtr)SIZE_MINIMIZED, IntPtr.Zero);
                form.Perform(WM_SIZE, (IntPtr)SIZE_RESTORED, IntPtr.Zero);
            }

            Assert.Equal(new[] { "Normal>Minimized", "Minimized>Normal" }, changes);
        }
    }
}
