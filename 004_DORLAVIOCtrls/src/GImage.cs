/*
 * A skinnable picture control that first draws either a skin slice chosen by ImageKey or an
 * animated skin state, then paints an Image on top, placed according to SizeMode. An image can
 * arrive in three ways, recorded as ImageInstallationType: set directly through Image, shown as
 * the initial or error placeholder, or loaded from ImageLocation, either synchronously by Load or
 * in the background by the nested AsyncLoader. Boolean settings and load or animation progress
 * share one BitVector32, pictureBoxState, which links the setters, BeginInit/EndInit and painting:
 * setting ImageLocation raises a pending-load flag that EndInit or the next paint acts on.
 * Multi-frame images animate through ImageAnimator and skin states through the skin helper, and
 * both paths report each step through FrameChanged.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Windows.Forms;

using DORLAVIO.Design;
using DORLAVIO.Engine;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Holds one current Image together with its origin. The setters, Load and AsyncLoader all swap
    /// it through InstallNewImage, which stops animation on the old image and restarts it on the
    /// new one.
    /// </summary>
    [ToolboxItem(true)]
	[Designer("DORLAVIO.Ctrls.Design.GImageDesigner, DORLAVIO.Ctrls.Design")]
	[ToolboxBitmap(typeof(System.Windows.Forms.PictureBox))]
	public class GImage : GControl, ISkinControl, ISupportInitialize
	{
        /// <summary>
        /// Each constant is a single-bit mask into pictureBoxState, so masks can be combined with |
        /// as in the constructor and read or written through the BitVector32 indexer.
        /// </summary>
        private const int PICTUREBOXSTATE_useDefaultInitialImage = 0x00000004;
        private const int PICTUREBOXSTATE_useDefaultErrorImage = 0x00000008;
        private const int PICTUREBOXSTATE_waitOnLoad = 0x00000010;
        private const int PICTUREBOXSTATE_needToLoadImageLocation = 0x00000020;
        /// <summary>
        /// Set between ISupportInitialize.BeginInit and EndInit. While it is set, the ImageLocation
        /// setter does not load synchronously, and EndInit loads instead.
        /// </summary>
        private const int PICTUREBOXSTATE_inInitialization = 0x00000040;

        /// <summary>
        /// animated is the user's Animated setting, currentlyAnimating records whether this
        /// control's ImageAnimator callback is registered, and rewind makes animations loop instead
        /// of stopping on the last frame.
        /// </summary>
        private const int PICTUREBOXSTATE_animated = 0x00000080;
        private const int PICTUREBOXSTATE_currentlyAnimating = 0x00000100;
        private const int PICTUREBOXSTATE_rewind = 0x00000200;

        /// <summary>
        /// Keys into the inherited Events list; only their identity matters.
        /// </summary>
        private static readonly object EVENT_SIZEMODECHANGED = new object();
        private static readonly object loadCompletedKey = new object();
        private static readonly object loadProgressChangedKey = new object();
        private static readonly object EVENT_FrameChanged = new object();


        /// <summary>
        /// Placeholder bitmaps shared by every GImage. They are created lazily by the ErrorImage
        /// and InitialImage getters.
        /// </summary>
        private static Image defaultInitialImage = null;
        private static Image defaultErrorImage = null;

        /// <summary>
        /// Per-thread slots that the getters fill first and then copy into the shared statics
        /// above.
        /// </summary>
        [ThreadStatic]
        private static Image defaultInitialImageForThread = null;
        [ThreadStatic]
        private static Image defaultErrorImageForThread = null;

        private BitVector32 pictureBoxState;
        private GControlSkinHelper skinHelper;
		private Image image;
		private PictureBoxSizeMode sizeMode;
		private string imageLocation;
		private Image initialImage;
		private Image errorImage;

        
		/// <summary>
		/// Decides whether Image is serialized, whether InstallNewImage calls AdjustSize, whether
		/// LoadAsync swaps in InitialImage, and whether clearing ImageLocation also clears the
		/// image.
		/// </summary>
		private ImageInstallationType imageInstallationType;

        /// <summary>
        /// stateIndex picks the skin state while the control is not Pressable. imageFrameIndex
        /// tracks the shown frame of a multi-frame Image.
        /// </summary>
        private int stateIndex = 0;
        private int imageFrameIndex = 0;

        /// <summary>
        /// When non-empty, the named skin slice replaces state drawing in painting, image layout
        /// and preferred size.
        /// </summary>
        private string imageKey;


		
		/// <summary>
		/// Created on the first LoadAsync and set back to null by CancelAsync, so a cancelled
		/// loader is never reused.
		/// </summary>
		private AsyncLoader asyncLoader = null;
		/// <summary>
		/// Applied to the Graphics just before the image is drawn in PaintImage.
		/// </summary>
		private InterpolationMode interpolationMode = InterpolationMode.Default;
		private object internalSyncObject = new object();

		private enum ImageInstallationType
		{
            DirectlySpecified = 0,
            ErrorOrInitial = 1,
            FromUrl = 2
		}
		/// <summary>
		/// Downloads one image at a time. The response is read in 4096-byte blocks into a
		/// MemoryStream, and progress and completion are handed back to the control through
		/// SafeBeginInvoke, where the bytes are decoded and installed.
		/// </summary>
		private class AsyncLoader
		{

			private const int readBlockSize = 4096;
			private GImage pictureBox;
			/// <summary>
			/// Stays -1 when the response gives no length, and in that case only the final 100
			/// percent progress is reported.
			/// </summary>
			private int contentLength;
			private int totalBytesRead;
			private MemoryStream tempDownloadStream;
			private System.Threading.SendOrPostCallback loadCompletedDelegate;
			private System.Threading.SendOrPostCallback loadProgressDelegate;
			private byte[] readBuffer;
			/// <summary>
			/// asyncOperationInProgress blocks overlapping loads on this loader.
			/// cancellationPending is read at the start of each network callback.
			/// </summary>
			private bool asyncOperationInProgress;
			private bool cancellationPending;

			public AsyncLoader(GImage pictureBox)
			{
				this.pictureBox = pictureBox;
			}

			public void LoadAsync(string imageLocation)
			{
				// A null or empty location throws before any state changes.
				if (imageLocation == null || imageLocation.Length == 0)
				{
					throw new InvalidOperationException("NoImageLocation");
				}
				// A second call while a download runs returns silently, and the running download
				// keeps its original location.
				if (asyncOperationInProgress)
				{
					return;
				}
				asyncOperationInProgress = true;

				// The loading placeholder is shown only when there is no image yet or the current
				// one is itself a placeholder, so a directly set or previously loaded image stays
				// visible during the download.
				if ((pictureBox.Image == null || this.pictureBox.imageInstallationType == ImageInstallationType.ErrorOrInitial)
					&& pictureBox.InitialImage != null)
				{
					pictureBox.InstallNewImage(pictureBox.InitialImage, ImageInstallationType.ErrorOrInitial);
				}

				// The callbacks and the read buffer are created once per loader and reused for
				// later loads.
				if (loadCompletedDelegate == null)
				{
					loadCompletedDelegate = new System.Threading.SendOrPostCallback(LoadCompletedDelegate);
					loadProgressDelegate = new System.Threading.SendOrPostCallback(LoadProgressDelegate);
					readBuffer = new byte[readBlockSize];
				}
                
				// Clearing the pending flag here keeps PaintImage from starting another load on
				// every repaint while this one runs.
				pictureBox.SetPictureBoxState(PICTUREBOXSTATE_needToLoadImageLocation, false);
				cancellationPending = false;
				contentLength = -1;
				tempDownloadStream = new MemoryStream();

				// BeginInvoke on the WaitCallback runs BeginGetResponseDelegate on a thread-pool
				// thread, so even request setup does not block the caller.
				WebRequest webRequest = WebRequest.Create(pictureBox.CalculateUri(imageLocation));
				System.Threading.WaitCallback callback = new System.Threading.WaitCallback(BeginGetResponseDelegate);
				callback.BeginInvoke(webRequest, null, null);
			}

			/// <summary>
			/// Only raises a flag. The download stops at its next callback, which then posts a
			/// cancelled completion.
			/// </summary>
			public void CancelAsync()
			{
				cancellationPending = true;
			}

			private void BeginGetResponseDelegate(object arg)
			{
				WebRequest webRequest = (WebRequest) arg;
				webRequest.BeginGetResponse(new AsyncCallback(GetResponseCallback), webRequest);
			}

			private void LoadProgressDelegate(object arg)
			{
                pictureBox.OnLoadProgressChanged((ProgressChangedEventArgs) arg);
			}

			private void GetResponseCallback(IAsyncResult result)
			{
				// When cancelled, the response is closed with any error ignored, and the
				// completion reports cancellation with no error.
				if (cancellationPending)
				{
					try
					{
						((WebRequest) result.AsyncState).EndGetResponse(result).Close();
					}
					catch (Exception)
					{
					}
					PostCompleted(null, true);
					return;
				}
				try
				{
					WebRequest webRequest = (WebRequest) result.AsyncState;
					WebResponse webResponse = webRequest.EndGetResponse(result);

					// ContentLength is -1 when the server sends no length, which turns off
					// percentage progress.
					contentLength = (int) webResponse.ContentLength;
					totalBytesRead = 0;
					Stream stream = webResponse.GetResponseStream();
					// Starts the read chain: each ReadCallBack stores one block and issues the
					// next read until a read returns 0.
					stream.BeginRead(readBuffer, 0, readBlockSize, new AsyncCallback(ReadCallBack), stream);
				}
				catch (Exception e)
				{
					PostCompleted(e, false);
				}
			}

			private void ReadCallBack(IAsyncResult result)
			{
				// Cancellation during reading closes the response stream and reports a cancelled
				// completion. The bytes read so far are never decoded.
				if (cancellationPending)
				{
					try
					{
						((Stream) result.AsyncState).Close();
					}
					catch (Exception)
					{
					}
					PostCompleted(null, true);
					return;
				}
				Stream stream = (Stream)result.AsyncState;
				try
				{
					int bytesRead = stream.EndRead(result);
					// A read of 0 bytes marks the end of the stream.
					if (bytesRead > 0)
					{
						totalBytesRead += bytesRead;
						tempDownloadStream.Write(readBuffer, 0, bytesRead);
						// The next read is issued before progress is posted, so network reading
						// continues while the control handles the event.
						stream.BeginRead(readBuffer, 0, readBlockSize, new AsyncCallback(ReadCallBack), stream);

						if (contentLength != -1)
						{
							// Example: 4096 of 10000 bytes gives 100 * 0.4096 = 40.96, truncated
							// to 40 percent.
							int percent = (int) (100* ((float)totalBytesRead/(float)contentLength));
							pictureBox.SafeBeginInvoke(loadProgressDelegate, new object[] { new ProgressChangedEventArgs(percent, null) });
						}
					}
					else
					{
						// Rewinds the buffer so Image.FromStream in LoadCompletedDelegate reads
						// from the first byte.
						tempDownloadStream.Seek(0, SeekOrigin.Begin);
                        pictureBox.SafeBeginInvoke(loadProgressDelegate, new object[] { new ProgressChangedEventArgs(100, null) });
						PostCompleted(null, false);
						// The local is set to null before closing, so if Close throws, the catch
						// below posts the error without closing the stream a second time.
						Stream st = stream;
						stream = null;
						st.Close();
					}
				}
				catch (Exception e)
				{
					PostCompleted(e, false);
					if (stream != null)
					{
						stream.Close();
					}
				}
			}

			/// <summary>
			/// Every end of a download, whether success, failure or cancellation, goes through
			/// here, so LoadCompleted is raised once for each finished operation.
			/// </summary>
			private void PostCompleted(Exception error, bool cancelled)
			{
				pictureBox.SafeBeginInvoke(loadCompletedDelegate,
					new object[] { new AsyncCompletedEventArgs(error, cancelled, null) });
			}

			private void LoadCompletedDelegate(object arg)
			{
				AsyncCompletedEventArgs e = (AsyncCompletedEventArgs) arg;
				// Starts from the error placeholder, so a network failure or an undecodable
				// download installs ErrorImage.
				Image image = pictureBox.ErrorImage;
				ImageInstallationType installType = ImageInstallationType.ErrorOrInitial;
				
				if (!e.Cancelled && e.Error == null)
				{
					try
					{
						image = Image.FromStream(tempDownloadStream);
						installType = ImageInstallationType.FromUrl;
					}
					catch (Exception ex)
					{
						// A decode failure is reported as the completion's error instead of
						// propagating.
						e = new AsyncCompletedEventArgs(ex, false, null);
					}
				}
                
				// A cancelled load installs nothing and leaves whatever image is currently shown.
				if (!e.Cancelled)
				{
					pictureBox.InstallNewImage(image, installType);
				}
				// Resetting these lets the same loader start another download. LoadCompleted is
				// raised after the image is installed, including after a cancellation.
				tempDownloadStream = null;
				cancellationPending = false;
				asyncOperationInProgress = false;
				pictureBox.OnLoadCompleted(e);
			}
		}



        #region base

        /// <summary>
        /// Subscribes to the skin helper's skin and frame notifications before any property can
        /// trigger a repaint.
        /// </summary>
        public GImage()
		{
            skinHelper = new GControlSkinHelper(this);
            skinHelper.SkinChanged += new EventHandler(OnLoadSkin);
            skinHelper.FrameChanged += new EventHandler(SkinFrameChanged);

            SetStyle(ControlStyles.Selectable, false);
            // Mask 0x4 | 0x8 | 0x80 | 0x200 turns on default initial and error images, Animated
            // and Rewind. WaitOnLoad, the pending-load flag and the animation-running flag start
            // off.
            pictureBoxState = new BitVector32(PICTUREBOXSTATE_useDefaultInitialImage | PICTUREBOXSTATE_useDefaultErrorImage | PICTUREBOXSTATE_animated | PICTUREBOXSTATE_rewind);
            
            this.TabStop = false;
            // With Pressable off, LoadSkinState picks skin states by StateIndex instead of by
            // hover and press state.
            this.Pressable = false;
		}

        /// <summary>
        /// The flag helpers take one of the masks above and are internal so AsyncLoader can clear
        /// the pending-load flag.
        /// </summary>
        internal bool GetPictureBoxState(int flags)
        {
            return pictureBoxState[flags];
        }

        internal void SetPictureBoxState(int flags, bool value)
        {
            pictureBoxState[flags] = value;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing is set first so that skin frame notifications posted earlier are ignored
            // by OnSkinFrameChanged.
            this.Disposing = true;
            if (disposing)
            {
                // Only explicit disposal unregisters the ImageAnimator callback. Finalization just
                // drops the references.
                StopAnimate();
            }
            if (image != null)
            {
                image = null;
            }
            initialImage = null;
            errorImage = null;

            skinHelper.Dispose();
            base.Dispose(disposing);
        }

        private void OnLoadSkin(object sender, EventArgs e)
        {
            // After a new skin loads, the render extension is taken from skin state 0 and the size
            // is recomputed for it.
            this.RenderExtension = skinHelper.GetRenderExtension(0);
            AdjustSize();
        }

        public void OnSkinChanged()
        {
            // Drops cached skin data so the next paint reloads it.
            skinHelper.ClearCache();
            this.Invalidate();
        }


        /// <summary>
        /// ImageAnimator notifications are ignored when CanInvoke is false, or when they arrive off
        /// the UI thread before a handle exists.
        /// </summary>
        private void ImageFrameChanged(object o, EventArgs e)
        {
            //This wants to fire on the main thread so it can paint the image.  Since its triggered by a worker thread thread
            //we need to do a little marshalling.
            if (this.CanInvoke)
            {
                if (this.InvokeRequired)
                {
                    if (IsHandleCreated)
			            this.SafeBeginInvoke(new EventHandler(UIFrameChanged), new object[] { o, e });
                }
                else if (!IsDisposed)
                    UIFrameChanged(o, e);
            }
            
        }

		/// <summary>
		/// Advances the frame index once per ImageAnimator tick, loops or stops according to
		/// Rewind, then repaints and raises FrameChanged.
		/// </summary>
		private void UIFrameChanged(object o, EventArgs e)
		{

            if (image != null)
            {
                int count = 0;
                try
                {
                    // GetFrameCount can throw for images without a time dimension. The count then
                    // stays 0 and animation is stopped just below.
                    count = image.GetFrameCount(FrameDimension.Time);
                }
                catch (Exception)
                {
                }

                if (CurrentlyAnimating && count == 0)
                    Animate(false);

                // Example with 3 frames: the index goes 0, 1, 2. At 2 it returns to 0 if Rewind is
                // set, and otherwise animation stops.
                if (imageFrameIndex < count - 1)
                    imageFrameIndex++;
                else if (Rewind)
                    imageFrameIndex = 0;
                else
                    StopAnimate();

                // Without Rewind, animation stops as soon as the last frame is reached, so the
                // final frame is repainted by StopAnimate's own Invalidate.
                if (!Rewind && imageFrameIndex >= count - 1)
                    StopAnimate();
                else
                    Invalidate();

                OnFrameChanged(e);
            }
		}

        private void SkinFrameChanged(object sender, EventArgs e)
        {
            // Skin animation ticks can arrive off the UI thread, so handling is posted through
            // SafeBeginInvoke.
            this.SafeBeginInvoke(new EventHandler(OnSkinFrameChanged), new object[] { sender, e });
        }

        private void OnSkinFrameChanged(object sender, EventArgs e)
        {
            // Posts that arrive after disposal began or before a handle exists are dropped.
            if (!Disposing && !IsDisposed && IsHandleCreated)
            {
                // Without Rewind, skin animation stops at its last frame, the same rule
                // UIFrameChanged applies to image frames.
                if (!Rewind && skinHelper.Animation.Frame >= skinHelper.Animation.FrameCount - 1)
                    StopAnimate();
                else
                    Invalidate();

                OnFrameChanged(e);
            }
        }

        /// <summary>
        /// Raises the FrameChanged event.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        /// <remarks>
        ///     <para>The FrameChanged event occurs when the animation frame is changed.</para>
        /// </remarks>
        protected virtual void OnFrameChanged(EventArgs e)
        {
            EventHandler eh = (EventHandler)Events[EVENT_FrameChanged];
            if (eh != null)
                eh(this, e);
        }


        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Visibility is one of the animation conditions, so it is re-evaluated here.
            Animate();
        }

		private void Animate()
		{
            // Animation runs only at run time, while visible and enabled, with Animated on and a
            // parent present.
            Animate((!DesignMode && Visible && Enabled && Animated && (ParentInternal != null)));
		}

		private void Animate(bool animate)
		{
            // Only a change of state does work, so repeated calls from PaintImage cost nothing
            // once the state matches.
            if (animate != CurrentlyAnimating)
			{
                Image img = image;

				if (animate) 
				{
					// With no image the running flag stays false, so a later Animate call after an
					// image arrives starts it.
					if (img != null) 
					{
						ImageAnimator.Animate(img, new EventHandler(ImageFrameChanged));
						CurrentlyAnimating = animate;
					}
				}
				else 
				{
					if (img != null) 
					{
						ImageAnimator.StopAnimate(img, new EventHandler(ImageFrameChanged));
                    }
                    CurrentlyAnimating = animate;
                    // Stopping also resets the skin helper's animation, so image and skin
                    // animation always stop together.
                    skinHelper.InitAnimate(null, animate, this.Rewind);    
				}
				Invalidate();
			}
		}

		private void StopAnimate()
		{
			Animate(false);
		}


            private SkinItemState LoadSkinState()
            {
                SkinItemState skinState;
 
                // Pressable is false from the constructor on, so the StateIndex branch is the one
                // normally taken unless a derived class changes it.
                if (this.Pressable)
                    skinState = skinHelper.LoadSkinState(this.Enabled, this.Hot, this.Pressed, this.Focused);
                else
                    skinState = skinHelper.LoadSkinState(this.stateIndex);
 
                return skinState;
            }
		

        protected override void OnPaintForeground(SkinPaintEventArgs args)
        {
            base.OnPaintForeground(args);

            // A non-empty ImageKey draws only the named slice, and the state animation is not set
            // up in that case.
            if (!String.IsNullOrEmpty(imageKey))
            {
                SkinItemSlice skinSlice = skinHelper.LoadSkinSlice(imageKey);
                if (skinSlice != null)
                {
                    skinSlice.Draw(args.WinGraphics, this.ClientRectangle);
                }
            }
            else
            {
                SkinItemState skinState = LoadSkinState();
                // The skin animation is set up for the current state on each paint before its
                // frame is drawn.
                skinHelper.InitAnimate(skinState, Animated, Rewind);

                if (skinState != null)
                {
                    skinState.Draw(args.WinGraphics, this.ClientRectangle, skinHelper.AnimationFrame);
                }
            }

            // The Image is drawn last, on top of the skin drawing.
            PaintImage(args);
        }

        /// <summary>
        /// The size used for layout comes from the ImageKey slice if set, otherwise from skin state
        /// 0, and only when neither gives a size from the image scaled to the screen.
        /// </summary>
        protected Rectangle ImageRectangleFromSizeMode(PictureBoxSizeMode mode)
        {
            Size imageSize = Size.Empty;

            if (!String.IsNullOrEmpty(imageKey))
            {
                SkinItemSlice skinSlice = skinHelper.LoadSkinSlice(imageKey);
                if (skinSlice != null)
                {
                    imageSize = skinSlice.DisplaySize;
                }
            }
            else
            {
                SkinItemState skinState = skinHelper.LoadSkinState(0);
                if (skinState != null)
                {
                    imageSize = skinState.DisplaySize;
                }
            }


            if (imageSize.IsEmpty && image != null)
                imageSize = SkinUtils.ScaleVarToScreen(image.Size);

            return ImageRectangleFromSizeMode(mode, imageSize);
        }

        /// <summary>
        /// Layout starts from the client area minus Padding. With no Image the result is that
        /// padded area whatever the mode, even when a skin size was found.
        /// </summary>
        public Rectangle ImageRectangleFromSizeMode(PictureBoxSizeMode mode, Size imageSize)
        {
            Rectangle imageRect = LayoutUtils.DeflateRect(this.ClientRectangle, this.Padding);

            if (image != null)
            {

                // StretchImage has no case, so it keeps the whole padded area and the image is
                // stretched to fill it. Normal and AutoSize place the image at the top left at its
                // own size.
                switch (mode)
                {
                    case PictureBoxSizeMode.Normal:
                    case PictureBoxSizeMode.AutoSize:

                        imageRect.Size = imageSize;
                        break;
                    case PictureBoxSizeMode.CenterImage:
                        // Example: a 100x50 area and a 60x20 image give offsets (100-60)/2 = 20
                        // and (50-20)/2 = 15. A larger image gets negative offsets and overhangs
                        // on both sides.
                        imageRect.X += (imageRect.Width - imageSize.Width) / 2;
                        imageRect.Y += (imageRect.Height - imageSize.Height) / 2;
                        imageRect.Size = imageSize;
                        break;
                    case PictureBoxSizeMode.Zoom:
                        Rectangle bounds = imageRect;
                        // Example: a 200x100 area and a 50x50 image give ratio min(4, 2) = 2, a
                        // 100x100 rectangle at X = 50, Y = 0.
                        float ratio = Math.Min((float)bounds.Width / (float)imageSize.Width, (float)bounds.Height / (float)imageSize.Height);
                        imageRect.Width = (int)(imageSize.Width * ratio);
                        imageRect.Height = (int)(imageSize.Height * ratio);
                        imageRect.X = bounds.Left + (bounds.Width - imageRect.Width) / 2;
                        imageRect.Y = bounds.Top + (bounds.Height - imageRect.Height) / 2;
                        break;
                }
            }

            return imageRect;
        }

        /// <summary>
        /// Same layout for GPhotoSizeMode, with Zoom computed in double precision and a PanScan
        /// mode added. Modes without a case keep the whole padded area.
        /// </summary>
        public Rectangle ImageRectangleFromSizeMode(GPhotoSizeMode mode, Size imageSize)
        {
            Rectangle imageRect = LayoutUtils.DeflateRect(this.ClientRectangle, this.Padding);

            if (image != null)
            {

                switch (mode)
                {
                    case GPhotoSizeMode.Normal:

                        imageRect.Size = imageSize;
                        break;
                    case GPhotoSizeMode.CenterImage:
                        imageRect.X += (imageRect.Width - imageSize.Width) / 2;
                        imageRect.Y += (imageRect.Height - imageSize.Height) / 2;
                        imageRect.Size = imageSize;
                        break;
                    case GPhotoSizeMode.Zoom:
                        {
                            Rectangle bounds = imageRect;
                            double ratio = Math.Min((double)bounds.Width / (double)imageSize.Width, (double)bounds.Height / (double)imageSize.Height);
                            imageRect.Width = (int)(imageSize.Width * ratio);
                            imageRect.Height = (int)(imageSize.Height * ratio);
                            imageRect.X = bounds.Left + (bounds.Width - imageRect.Width) / 2;
                            imageRect.Y = bounds.Top + (bounds.Height - imageRect.Height) / 2;
                        }
                        break;
                    case GPhotoSizeMode.PanScan:
                        {
                            Rectangle bounds = imageRect;
                            double ratio;
                            // PanScan shrinks only when the image is larger than the area in both
                            // dimensions, using the larger ratio so the area is filled and the
                            // excess is cropped. Example: 200x100 area, 400x400 image, ratio
                            // max(0.5, 0.25) = 0.5, giving 200x200 at Y = -50.
                            if (imageSize.Width > bounds.Width && imageSize.Height > bounds.Height)
                            {
                                ratio = Math.Max((double)bounds.Width / (double)imageSize.Width, (double)bounds.Height / (double)imageSize.Height);
                            }
                            else
                                ratio = 1;

                            imageRect.Width = (int)Math.Round(imageSize.Width * ratio);
                            imageRect.Height = (int)Math.Round(imageSize.Height * ratio);
                            imageRect.X = bounds.X + (bounds.Width - imageRect.Width) / 2;
                            imageRect.Y = bounds.Y + (bounds.Height - imageRect.Height) / 2;
                         }
                        break;

                }
            }

            return imageRect;
        }

        private void PaintImage(SkinPaintEventArgs e)
		{
			// The first paint after ImageLocation is set starts a deferred load: synchronous with
			// WaitOnLoad, in the background otherwise.
			if (this.pictureBoxState[PICTUREBOXSTATE_needToLoadImageLocation])
			{
				try
				{
					if (WaitOnLoad)
						Load();
					else
						LoadAsync();
				} 
				catch (Exception exception) 
				{
					if (ClientUtils.IsCriticalException(exception)) {
						throw;
					}
					// Non-critical load failures assign ErrorImage directly, without
					// InstallNewImage, so no resize happens and the installation type is left
					// unchanged.
					image = ErrorImage;
				}
			}

			if (image != null)
			{
                // Animation is started lazily here. UpdateFrames advances the frame that
                // ImageAnimator reported since the last paint.
                Animate();
                ImageAnimator.UpdateFrames();
                e.Graphics.InterpolationMode = this.interpolationMode;
                Rectangle adjustedImageRectangle = ImageRectangle;
                e.Graphics.DrawImage(image, adjustedImageRectangle);
			}
		}

		protected virtual void OnSizeModeChanged(EventArgs e)
		{
			EventHandler eh = Events[EVENT_SIZEMODECHANGED] as EventHandler;
            if (eh != null)
            {
                eh(this, e);
            }
		}

		protected virtual void OnLoadCompleted(AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler eh = Events[loadCompletedKey] as AsyncCompletedEventHandler;
			if (eh != null)
			{
			    eh(this, e);
			}
		}
        
		protected virtual void OnLoadProgressChanged(ProgressChangedEventArgs e)
		{
			ProgressChangedEventHandler eh = Events[loadProgressChangedKey] as ProgressChangedEventHandler;
			if (eh != null)
			{
			    eh(this, e);
			}
		}


        /// <summary>
        /// Reset and ShouldSerialize methods follow the component-model naming pattern that the
        /// designer finds by name. The reset methods restore the shared defaults and turn the
        /// default flags back on.
        /// </summary>
        private void ResetInitialImage()
        {
            this.pictureBoxState[PICTUREBOXSTATE_useDefaultInitialImage] = true;
            this.initialImage = defaultInitialImage;
        }

        private void ResetErrorImage()
        {
            this.pictureBoxState[PICTUREBOXSTATE_useDefaultErrorImage] = true;
            this.errorImage = defaultErrorImage;
        }

        private void ResetImage()
        {
            InstallNewImage(null, ImageInstallationType.DirectlySpecified);
        }

        private bool ShouldSerializeInitialImage()
        {
            return !this.pictureBoxState[PICTUREBOXSTATE_useDefaultInitialImage];

        }

        private bool ShouldSerializeErrorImage()
        {
            return !this.pictureBoxState[PICTUREBOXSTATE_useDefaultErrorImage];
        }

		/// <summary>
		/// Only directly specified images are serialized. Loaded images and placeholders are not.
		/// </summary>
		private bool ShouldSerializeImage()
		{
			return (this.imageInstallationType == ImageInstallationType.DirectlySpecified) && (this.Image != null);
		}

		/// <summary>
		/// The preferred size is the ImageKey slice size, else the size of skin state 0, else the
		/// scaled image size, plus the non-client size and Padding. Example: a 32x32 slice with no
		/// border and a Padding of 2 on each side gives 36x36.
		/// </summary>
		protected override Size GetPreferredSizeCore(Size proposedSize)
		{
            if (!String.IsNullOrEmpty(imageKey))
            {
                SkinItemSlice skinSlice = skinHelper.LoadSkinSlice(imageKey);
                if (skinSlice != null)
                {
                    Size extra = SizeFromClientSize(Size.Empty) + this.Padding.Size;
                    return skinSlice.DisplaySize + extra;
                }
            }
            
            {
                SkinItemState skinState = skinHelper.LoadSkinState(0);
                if (skinState != null)
                {
                    Size extra = SizeFromClientSize(Size.Empty) + this.Padding.Size;
                    return skinState.DisplaySize + extra;
                }
            }

            if (image != null)
            {
                Size extra = SizeFromClientSize(Size.Empty) + this.Padding.Size;
                Size imageSize = SkinUtils.ScaleVarToScreen(image.Size);
                return imageSize + extra;
            }

            return base.GetPreferredSizeCore(proposedSize);
		}


        void ISupportInitialize.BeginInit()
        {
            // Until EndInit, setting ImageLocation does not load synchronously.
            this.pictureBoxState[PICTUREBOXSTATE_inInitialization] = true;
        }
        void ISupportInitialize.EndInit()
        {
            // With WaitOnLoad the image loads here at the end of initialization. Otherwise the
            // pending flag is left set and the first paint starts an asynchronous load.
            if (!String.IsNullOrEmpty(ImageLocation) && WaitOnLoad)
                Load();

            pictureBoxState[PICTUREBOXSTATE_inInitialization] = false;
        }


        #endregion

        #region Loader

        /// <summary>
        /// A string that is not an absolute URI is treated as a file path. For example, a relative
        /// path such as images\a.png is resolved against the current directory and made into a file
        /// URI.
        /// </summary>
        private Uri CalculateUri(string path)
		{
			Uri uri;
			try
			{
				uri = new Uri(path);
			}
			catch (UriFormatException)
			{
				path = Path.GetFullPath(path);
				uri = new Uri(path);
			}
			return uri;
		}
		
        
		
		/// <devdoc>
		/// <para> Loads an image from the location specified synchronously. </para>
		/// </devdoc>
		public void Load()
		{
			// A pending background load is cancelled first, so its later completion cannot replace
			// the image loaded here.
			CancelAsync();
			
			if (imageLocation == null || imageLocation.Length == 0)
			{
				throw new InvalidOperationException("NoImageLocation");
			}
			// The pending flag is cleared before loading, so a failed load is not retried on every
			// paint.
			pictureBoxState[PICTUREBOXSTATE_needToLoadImageLocation] = false;

			Image image;
            ImageInstallationType installType = ImageInstallationType.FromUrl;
			try 
			{
				//if we have an UNC path, construct a new Uri so that we do not  
				//take the performance hit of the security check on the URI 
				//when we make the webrequest on these images and create the bitmap
				//in the image constructor (Urls support UNC style). We have to do this
				//at all (including the image constructor) because WebRequest does not
				//support file URLs and Image cannot deal with URIds of the form "\\something/".
				Uri uri = CalculateUri(imageLocation);
								
				// File URIs are read from disk directly; every other scheme is read with
				// WebClient.
				if (uri.IsFile) 
				{
					using (StreamReader reader = new StreamReader(uri.LocalPath))
					{
						image = Image.FromStream(reader.BaseStream);
					}
				}
				else 
				{
					using (WebClient wc = new WebClient())
					{
						using (Stream s = wc.OpenRead(uri.ToString()))
						{
							image = Image.FromStream(s);
						}
					}
				}
			}
			catch
			{
                // In the designer a failed load shows ErrorImage. At run time the exception
                // reaches the caller and the current image stays unchanged.
                if (DesignMode)
                {
                    image = ErrorImage;
                    installType = ImageInstallationType.ErrorOrInitial;
                }
                else throw;
			}

			InstallNewImage(image, installType);
			
		}

		
		/// <devdoc>
		/// <para>
		/// Loads an image from the URL specified synchronously.
		/// </para>
		/// </devdoc>
		public void Load(string url)
		{
			// The setter cancels any background load and sets the pending flag before Load runs.
			this.ImageLocation = url;
			Load();
		}

		public void LoadAsync()
		{
			if (asyncLoader == null)
			{
				asyncLoader = new AsyncLoader(this);
			}
			// Every call goes to the loader's guard, so a call made while a download is running is
			// ignored.
			asyncLoader.LoadAsync(imageLocation);
		}

		public void LoadAsync(string url)
		{
			this.ImageLocation = url;
			LoadAsync();
		}

		public void CancelAsync()
		{
			// The reference is cleared before cancelling, so the next LoadAsync creates a fresh
			// loader while the old one finishes and reports cancellation.
			AsyncLoader oldAsyncLoader = asyncLoader;
			if (oldAsyncLoader != null)
			{
				asyncLoader = null;
				oldAsyncLoader.CancelAsync();
			}	
		}


		private void InstallNewImage(Image value, ImageInstallationType installationType)
		{
            // Stopping first unregisters the ImageAnimator callback from the old image, and
            // Animate then registers the new one if the animation conditions hold.
            StopAnimate();
            image = value;
            Animate();

			// Placeholders do not resize the control, so an AutoSize control keeps its size while
			// the loading or error bitmap is shown.
			if (installationType != ImageInstallationType.ErrorOrInitial)
				SafeInvoke(new MethodInvoker(AdjustSize));

            imageInstallationType = installationType;
			Invalidate();
		}
        

        #endregion

        #region Properties

        protected override Size DefaultSize
        {
            get
            {
                // Used when no size is set; the preferred size above takes over once AutoSize
                // applies.
                return new Size(100, 50);
            }
        }

        /// <summary>
        ///  Retrieves the ImePrevailingMode from the Input context for the PictureBox.
        ///  Child controls should override and return ImeMode.Disable. 
        /// </summary>
        protected override ImeMode DefaultImeMode
        {
            get
            {
                return ImeMode.Disable;
            }
        }

        /// <summary>
        /// Collection of IME mode associated with this control
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public new ImeMode ImeMode
        {
            get
            {
                return base.ImeMode;
            }
            set
            {
                base.ImeMode = value;
            }
        }

        #endregion

        [DefaultValue("")]
        [Category("DORLAVIO")]
        [Browsable(true)]
        [Editor(typeof(SkinNameAndPartTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string SkinName
        {
            get
            {
                return skinHelper.SkinName;
            }
            set
            {
                // Setting the skin name goes to the skin helper, and the control repaints with it.
                skinHelper.SkinName = value;
                this.Invalidate();
            }
        }

        [Browsable(false)]
        public bool IsSkinValid
        {
            get
            {
                return skinHelper.IsSkinValid;
            }
        }

        [Category("Appearance")]
        public Image Image
        {
            get
            {
                return image;
            }
            set
            {
                // Any running background load is cancelled, so it cannot overwrite the image set
                // here.
                CancelAsync();
                InstallNewImage(value, ImageInstallationType.DirectlySpecified);
            }
        }


        /// <summary>
        /// Hidden from serialization because the SizeMode setter turns AutoSize on or off.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool AutoSize
		{
			get
			{
				return base.AutoSize;
			}
			set
			{
				base.AutoSize = value;
			}
		}
		[
			DefaultValue(PictureBoxSizeMode.Normal),
			Category("Behavior"),
			Localizable(true),
			RefreshProperties(RefreshProperties.Repaint)
		]
		public PictureBoxSizeMode SizeMode
		{
			get
			{
				return sizeMode;
			}
			set
			{
				// The range 0 to 4 covers the five PictureBoxSizeMode values.
				if (!ClientUtils.IsEnumValid(value, (int) value, 0, 4))
				{
					throw new InvalidEnumArgumentException("value", (int) value, typeof(PictureBoxSizeMode));
				}
				if (sizeMode != value)
				{
					// AutoSize mode and the AutoSize property are kept in step. Every other mode
					// turns AutoSize off.
					if (value == PictureBoxSizeMode.AutoSize)
					{
						AutoSize = true;
					}
					else
					{
						AutoSize = false;
					}
					sizeMode = value;
					AdjustSize();
					this.Invalidate();
                    OnSizeModeChanged(EventArgs.Empty);
				}
			}
		}



        [DefaultValue(true)]
        [Category("Appearance")]
        public bool Animated
        {
            get
            {
                return this.pictureBoxState[PICTUREBOXSTATE_animated];
            }
            set
            {
                // Turning Animated on only starts animation if the other conditions in Animate()
                // also hold.
                if (value != Animated)
                {
                    pictureBoxState[PICTUREBOXSTATE_animated] = value;
                    if (value)
                        Animate();
                    else
                        StopAnimate();

                    this.Invalidate();
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int AnimateFrame
        {
            get
            {
                // With a valid skin the frame belongs to the skin animation of the current state.
                // Otherwise it is the image frame index, and 0 when there is no image.
                if (skinHelper.IsSkinValid)
                {
                    SkinItemState skinState = LoadSkinState();
                    skinHelper.InitAnimation(skinState, this.Rewind);
                    return skinHelper.AnimationFrame;
                } 
                else if (image != null)
                    return this.imageFrameIndex;

                return 0;
            }
            set
            {
                if (skinHelper.IsSkinValid)
                {
                    SkinItemState skinState = LoadSkinState();
                    skinHelper.InitAnimation(skinState, this.Rewind);
                    skinHelper.AnimationFrame = value;
                    this.Invalidate();
                } 
                else if (image != null)
                {
                    imageFrameIndex = value;
                    // Choosing the frame on the image itself makes the next paint draw that frame.
                    // The index must lie within the image's frame count.
                    image.SelectActiveFrame(FrameDimension.Time, value);
                    this.Invalidate();
                }
            }
        }

        [Browsable(false)]
        public int AnimateFrameCount
        {
            // Returns the skin animation's frame count, else the image's time-frame count, and
            // falls back to 1 when neither is available or counting throws.
            get
            {
                if (skinHelper.IsSkinValid)
                {
                    SkinItemState skinState = LoadSkinState();
                    skinHelper.InitAnimation(skinState, this.Rewind);
                    if (skinHelper.Animation != null)
                    return skinHelper.Animation.FrameCount;
                } 
                else if (image != null)
                {
                    try
                    {
                        return image.GetFrameCount(FrameDimension.Time);
                    }
                    catch (Exception)
                    {
                    }
                }

                return 1;
            }
        }

        [DefaultValue(true)]
        [Category("Appearance")]
        public bool Rewind
        {
            get
            {
                return this.GetPictureBoxState(PICTUREBOXSTATE_rewind);
            }
            set
            {
                // Only turning Rewind on repaints. Turning it off takes effect at the next frame
                // tick, which stops at the last frame.
                if (value != Rewind)
                {
                    this.SetPictureBoxState(PICTUREBOXSTATE_rewind, value);
                    if (value)
                        Invalidate();
                }
            }
        }

		/// <summary>
		/// Records only whether this control's ImageAnimator callback is registered; it does not
		/// track skin animation.
		/// </summary>
		private bool CurrentlyAnimating
		{
			get
			{
				return pictureBoxState[PICTUREBOXSTATE_currentlyAnimating];
			}
			set
			{
				pictureBoxState[PICTUREBOXSTATE_currentlyAnimating] = value;
			}
		}

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

		[
			Category("Asynchronous"),
			Localizable(false),
			RefreshProperties(RefreshProperties.All),
			DefaultValue((string) null)
		]
		public string ImageLocation
		{
			get
			{
				return imageLocation;
			}
			set
			{
				// Any running background load is cancelled before the location changes.
				CancelAsync();
				imageLocation = value;
				// A non-empty location marks a load as pending for EndInit or the next paint.
				pictureBoxState[PICTUREBOXSTATE_needToLoadImageLocation] = !String.IsNullOrEmpty(imageLocation);
				// Clearing the location also clears an image that came from a URL or was a
				// placeholder. A directly set image is kept.
				if (String.IsNullOrEmpty(imageLocation) && this.imageInstallationType != ImageInstallationType.DirectlySpecified)
				{
                    InstallNewImage(null, ImageInstallationType.DirectlySpecified);
				}
                // Loads at once only with WaitOnLoad and outside BeginInit/EndInit. Otherwise the
                // load waits for the pending flag to be acted on.
                if (WaitOnLoad && !pictureBoxState[PICTUREBOXSTATE_inInitialization] && !String.IsNullOrEmpty(imageLocation))
					Load();
				this.Invalidate();
			}
		}


		[Localizable(true), Category("Asynchronous"), RefreshProperties(RefreshProperties.All)]
		public Image ErrorImage 
		{
			get
			{
				// Lazily creates the shared default error bitmap on first use. Once ErrorImage has
				// been assigned a value other than the default, the flag is off and an assigned
				// null stays null.
				if (this.errorImage == null && pictureBoxState[PICTUREBOXSTATE_useDefaultErrorImage])
				{
					if (defaultErrorImage == null)
					{
						if (defaultErrorImageForThread == null)
						{
							// Default bitmaps come from PictureBox's embedded resources and are
							// created only on first use. Mono's Windows Forms carries none of
							// them, so there the control has no default image.
							try
							{
								defaultErrorImageForThread = new Bitmap(typeof(PictureBox), "ImageInError.bmp");
							}
							catch (System.IO.FileNotFoundException)
							{
							}
						}
						// A failed bitmap load leaves the shared default null, so the getter tries
						// to load it again on the next read.
						defaultErrorImage = defaultErrorImageForThread;
					}

					this.errorImage = defaultErrorImage;

				}
				return this.errorImage;
			}
			set
			{
                // Assigning the shared default keeps it treated as default, which keeps it out of
                // serialization.
                if (value != defaultErrorImage)
				{
                    pictureBoxState[PICTUREBOXSTATE_useDefaultErrorImage] = false;
				}
				this.errorImage = value;
			}
		}

		[Localizable(true), Category("Asynchronous"), RefreshProperties(RefreshProperties.All)]
		public Image InitialImage 
		{
			get
			{
				// Works like ErrorImage: lazily shares the loading bitmap until a non-default
				// value is assigned.
				if (this.initialImage == null && pictureBoxState[PICTUREBOXSTATE_useDefaultInitialImage])
				{
					if (defaultInitialImage == null)
					{
						if (defaultInitialImageForThread == null)
						{
							try
							{
								defaultInitialImageForThread = new Bitmap(typeof(PictureBox), "PictureBox.Loading.bmp");
							}
							catch (System.IO.FileNotFoundException)
							{
							}
						}
						defaultInitialImage = defaultInitialImageForThread;
					}
					this.initialImage = defaultInitialImage;
				}
				return this.initialImage;
			}
			set
			{
				Image currentImage = InitialImage;
				// Don't Dispose this here as we don't know what its being used for!.
				if (value != defaultInitialImage)
				{
					pictureBoxState[PICTUREBOXSTATE_useDefaultInitialImage] = false;
				}
				this.initialImage = value;
			}
		}

		[DefaultValue(false), Localizable(true), Category("Asynchronous")]
		public bool WaitOnLoad
		{
			get
			{
				// When true, ImageLocation loads block in Load; otherwise they run through
				// AsyncLoader.
				return pictureBoxState[PICTUREBOXSTATE_waitOnLoad];
			}
			set
			{
				pictureBoxState[PICTUREBOXSTATE_waitOnLoad] = value;
			}
		}

        [DefaultValue(0)]
        [Category("Behavior")]
        public int StateIndex
        {
            get { return stateIndex; }
            set { 
                // Any change repaints, because the skin state drawn is chosen by this index.
                if (value != stateIndex) {
                    stateIndex = value;
                    this.Invalidate();
                }
            }
        }

		[Localizable(false),
		Category("Appearance"),
		DefaultValue(""),
		Browsable(true)]
		public string ImageKey
		{
			get
			{
                // A null key is reported as an empty string, which matches the DefaultValue for
                // the designer.
                if (imageKey != null)
                    return imageKey;

                return "";
			}

			set
			{
                // Any change of key repaints, because the key decides between slice and state
                // drawing.
                if (value != imageKey)
                {
                    imageKey = value;
                    this.Invalidate();
                }
			}
		}
        
        [DefaultValue(false)]
        public new bool TabStop
        {
            get
            {
                return base.TabStop;
            }
            set
            {
                base.TabStop = value;
            }
        }

        #region Public ImageProperties
        [Browsable(false)]
		public virtual Rectangle ImageRectangle
		{
			get
			{
				// Uses the protected overload, so the skin slice or skin state size takes priority
				// over the image's own size.
				return ImageRectangleFromSizeMode(this.sizeMode);
			}
		}

        [DefaultValue(InterpolationMode.Default)]
        [Category("Appearance")]
        public InterpolationMode InterpolationMode
        {
            get
            {
                return interpolationMode;
            }
            set
            {
                // Only a changed mode repaints.
                if (value != interpolationMode)
                {
                    interpolationMode = value;
                    this.Invalidate();
                }
            }
        }
        #endregion

        #region Events


        /// <summary>
        /// Handlers for these events are stored in the inherited Events list under the static keys
        /// above and raised by the matching On methods.
        /// </summary>
        [Category("Property Changed")]
		public event System.EventHandler SizeModeChanged
		{
			add
			{
				Events.AddHandler(EVENT_SIZEMODECHANGED, value);
			}
			remove
			{
				Events.RemoveHandler(EVENT_SIZEMODECHANGED, value);
			}
		}

  
		[Category("Asynchronous")]
		public event AsyncCompletedEventHandler LoadCompleted
		{
			add
			{
				Events.AddHandler(loadCompletedKey, value);
			}
			remove
			{
				Events.RemoveHandler(loadCompletedKey, value);
			}
		}


		[Category("Asynchronous")]
		public event ProgressChangedEventHandler LoadProgressChanged
		{
			add
			{
				Events.AddHandler(loadProgressChangedKey, value);
			}
			remove
			{
				Events.RemoveHandler(loadProgressChangedKey, value);
			}
		}

        /// <summary>
        /// Occurs when the animation frame changes.
        /// </summary>
        [
        Category("Property Changed")
        ]
        public event System.EventHandler FrameChanged
        {
            add
            {
                Events.AddHandler(EVENT_FrameChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EVENT_FrameChanged, value);
            }
        }
        #endregion


    }
}
