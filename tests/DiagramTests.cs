/*
 * Tests for the diagram container. Each diagram is built by Items: a 400x300 view with 100x60
 * rectangles added. Mouse drags go through the host form's window procedure. Handle drags call
 * StartDragHandler, OnDragingHandler and DoneDragHandler in that order. Other tests cover z-order,
 * Tab selection and GetImage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using DORLAVIO.Diagrams;
using Xunit;

namespace Syromex.Tests
{
    public class DiagramTests
    {
        /// <summary>
        /// A host form whose window procedure the test calls, as Windows would with a message.
        /// </summary>
        class HostForm : GHostForm
        {
            public void Send(int msg, int wParam, int x, int y)
            {
                // lParam carries y in the high 16 bits and x in the low 16, as Windows packs mouse
                // positions; for example (50, 50) gives 0x00320032.
                Message m = Message.Create(Handle, msg, (IntPtr)wParam, (IntPtr)((y << 16) | (x & 0xffff)));
                // Calling WndProc directly handles the message at once, without going through the
                // message queue.
                WndProc(ref m);
            }
        }

        class KeyDiagram : DiagramContainer
        {
            /// <summary>
            /// ProcessDialogKey is protected, so this wrapper is how the Tab test reaches it.
            /// </summary>
            public bool DialogKey(Keys keyData) { return ProcessDialogKey(keyData); }
        }

        /// <summary>
        /// Win32 message ids; MK_LBUTTON is the wParam flag that says the left button is held.
        /// </summary>
        const int WM_MOUSEMOVE = 0x0200, WM_LBUTTONDOWN = 0x0201, WM_LBUTTONUP = 0x0202, MK_LBUTTON = 1;

        /// <summary>
        /// A 400x300 diagram at zoom 1 with 100x60 rectangles at the given places.
        /// </summary>
        static DiagramItem[] Items(DiagramContainer diagram, params PointF[] places)
        {
            diagram.Bounds = new Rectangle(0, 0, 400, 300);
            diagram.DiagramSize = new Size(400, 300);
            var items = new DiagramItem[places.Length];
            for (int i = 0; i < places.Length; i++)
            {
                // Each place is the rectangle's top-left corner; the size is always 100x60.
                items[i] = new DiagramRectangle { Bounds = new RectangleF(places[i], new SizeF(100, 60)) };
                diagram.Items.Add(items[i]);
            }
            return items;
        }

        static DiagramItemDragEventArgs Drag(DiagramItem item, DiagramDragHandlerType handler, float dx, float dy)
        {
            // dx and dy are the travel the handler is given; the other arguments stay the same for
            // every call in these tests.
            return new DiagramItemDragEventArgs(item, handler, Point.Empty, dx, dy, true);
        }

        /// <summary>
        /// Presses on the item, moves the mouse by (40, 30) and releases, through the host's
        /// window procedure; the item reads the mouse travel from the cursor position.
        /// </summary>
        static void MouseDrag(HostForm form, Point at)
        {
            // The cursor moves by (40, 30) between press and move, the same offset the client
            // coordinates in the messages move by.
            Cursor.Position = new Point(100, 100);
            form.Send(WM_LBUTTONDOWN, MK_LBUTTON, at.X, at.Y);
            Cursor.Position = new Point(140, 130);
            form.Send(WM_MOUSEMOVE, MK_LBUTTON, at.X + 40, at.Y + 30);
            // The release has wParam 0 because no button is held any more.
            form.Send(WM_LBUTTONUP, 0, at.X + 40, at.Y + 30);
        }

        [Fact]
        public void MouseDragMovesTheItemByTheMouseTravelUnlessItWouldOverlap()
        {
            GControl.UseCompatibleTextRenderingDefault = true;
            var diagram = new DiagramContainer();
            DiagramItem[] items = Items(diagram, new PointF(20, 20), new PointF(180, 120));
            DiagramItemDragEventArgs dragged = null;
            diagram.DragItem += (s, e) => dragged = e;
            using (var form = new HostForm { StartPosition = FormStartPosition.Manual, ClientSize = new Size(400, 300) })
            {
                form.GControls.Add(diagram);
                form.Show();
                // Pumps pending messages so the shown form has finished its setup before mouse
                // messages are sent.
                Application.DoEvents();

                // Only a selected item is dragged, so item 0 is selected first.
                diagram.SelectOne(items[0]);
                MouseDrag(form, new Point(50, 50));
                // Item 0 started at (20, 20); pressing at (50, 50) inside it and moving by (40,
                // 30) puts its corner at (60, 50).
                Assert.Equal(new RectangleF(60, 50, 100, 60), items[0].Bounds);
                Assert.Equal(DiagramDragType.Move, dragged.DragType);

                // Onto the other item: with overlapping refused, the release puts it back.
                diagram.Overlapable = false;
                items[0].Overlapable = false;
                items[1].Overlapable = false;
                // (90, 80) lies inside item 0, now spanning 60..160 by 50..110. Moving by (40, 30)
                // would place it at 100..200 by 80..140, which overlaps item 1 at 180..280 by
                // 120..180.
                MouseDrag(form, new Point(90, 80));
                Assert.Equal(new RectangleF(60, 50, 100, 60), items[0].Bounds);
            }
        }

        [Fact]
        public void EachCornerHandleResizesAndKeepsTheOppositeCorner()
        {
            var diagram = new DiagramContainer();
            DiagramItem item = Items(diagram, new PointF(100, 100))[0];
            item.Selected = true;
            var corners = new[] {
                new { Handler = DiagramDragHandlerType.TopLeft, At = new PointF(0, 0) },
                new { Handler = DiagramDragHandlerType.TopRight, At = new PointF(100, 0) },
                new { Handler = DiagramDragHandlerType.BottomRight, At = new PointF(100, 60) },
                new { Handler = DiagramDragHandlerType.BottomLeft, At = new PointF(0, 60) },
            };
            foreach (var corner in corners)
            {
                // Bounds are reset on each pass because the previous corner's drag resized the
                // item.
                item.Bounds = new RectangleF(100, 100, 100, 60);
                // Corner points are given relative to the item's own top-left, not in diagram
                // coordinates at (100, 100).
                Assert.Equal(corner.Handler, item.HitTestHandler(corner.At));

                // The corner moves outward by 10, 20; the opposite corner stays where it was.
                float dx = corner.At.X == 0 ? -10 : 10, dy = corner.At.Y == 0 ? -20 : 20;
                // Dragging and done both pass the same dx and dy, and the size grows only once, so
                // the travel counts from the start and is not added step by step.
                diagram.StartDragHandler(Drag(item, corner.Handler, 0, 0));
                diagram.OnDragingHandler(Drag(item, corner.Handler, dx, dy));
                diagram.DoneDragHandler(Drag(item, corner.Handler, dx, dy));

                RectangleF b = item.Bounds;
                // For TopLeft, dx = -10 and dy = -20 give (90, 80, 110, 80). Right stays 200 and
                // Bottom stays 160, which are the values checked below.
                Assert.Equal(new SizeF(110, 80), b.Size);
                Assert.Equal(new PointF(corner.At.X == 0 ? 200 : 100, corner.At.Y == 0 ? 160 : 100),
                    new PointF(corner.At.X == 0 ? b.Right : b.Left, corner.At.Y == 0 ? b.Bottom : b.Top));
            }
        }

        [Fact]
        public void RotationHandleTurnsTheItemTowardTheMouseAndSnapsNearRightAngles()
        {
            var diagram = new DiagramContainer();
            DiagramItem item = Items(diagram, new PointF(100, 100))[0];
            item.Selected = true;

            // The mouse, relative to the item's centre, up and to the right at 30 degrees.
            diagram.StartDragHandler(Drag(item, DiagramDragHandlerType.Rotation, 0, 0));
            // The angle is measured from straight up toward the right: atan(50 / 86.6) is about 30
            // degrees. The last Assert argument is the number of decimal places compared.
            diagram.OnDragingHandler(Drag(item, DiagramDragHandlerType.Rotation, 50, -86.6f));
            Assert.Equal(30, item.Rotation, 1);

            // 88.3 degrees lies within 3 of 90.
            diagram.OnDragingHandler(Drag(item, DiagramDragHandlerType.Rotation, 100, -3));
            Assert.Equal(90, item.Rotation, 3);
        }

        [Fact]
        public void ZOrderMovesAdjacentSelectedItemsTogetherInTheirOrder()
        {
            var diagram = new DiagramContainer();
            DiagramItem[] items = Items(diagram, new PointF(0, 0), new PointF(50, 0), new PointF(100, 0));
            items[1].Selected = true;
            items[2].Selected = true;

            // Index 0 is the back of the list. Items 1 and 2 move there together and keep their
            // order, giving 1, 2, 0.
            diagram.SendSelectedToBack();
            Assert.Equal(new[] { items[1], items[2], items[0] }, new[] { diagram.Items[0], diagram.Items[1], diagram.Items[2] });

            // Bringing them to the front puts them after item 0, again in the order 1, 2.
            diagram.BringSelectedToFront();
            Assert.Equal(new[] { items[0], items[1], items[2] }, new[] { diagram.Items[0], diagram.Items[1], diagram.Items[2] });
        }

        [Fact]
        public void TabSelectsTheNextItemAndShiftTabThePrevious()
        {
            var diagram = new KeyDiagram();
            DiagramItem[] items = Items(diagram, new PointF(0, 0), new PointF(150, 0), new PointF(300, 0));
            diagram.SelectOne(items[0]);

            // Two Tabs from item 0 pass through item 1 to item 2.
            diagram.DialogKey(Keys.Tab);
            diagram.DialogKey(Keys.Tab);
            Assert.Same(items[2], diagram.FocusedItem);

            diagram.DialogKey(Keys.Tab | Keys.Shift);
            Assert.Same(items[1], diagram.FocusedItem);
            // Selection follows the focused item: Shift+Tab selects item 1 and clears item 2.
            Assert.True(items[1].Selected);
            Assert.False(items[2].Selected);
        }

        [Fact]
        public void GetImageIsSizedAndDrawnAtTheZoomAsked()
        {
            var diagram = new DiagramContainer();
            DiagramItem item = Items(diagram, new PointF(100, 100))[0];
            item.BackColor = Color.Red;
            diagram.Bounds = new Rectangle(0, 0, 200, 150); // AutoFit: shown at zoom 0.5

            using (Bitmap image = diagram.GetImage(2, DiagramPaintFlags.None))
            {
                // Zoom 2 of the 400x300 diagram gives 800x600, even though the control is showing
                // it at zoom 0.5.
                Assert.Equal(new Size(800, 600), image.Size);
                // The item at (100, 100)-(200, 160) is scaled to (200, 200)-(400, 320), so (300,
                // 260) lies inside its red fill.
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(300, 260).ToArgb());
            }
        }
    }
}
