using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls{
	/// <summary>
	/// 官方提供的 ImeContext 只能用於 Form
	/// 詳見： http://support.microsoft.com/kb/810558/zh-tw
	/// 本類別用於 自訂的 Control，所以可能比官方的原版 少了一點功能 
	/// 但也多了一點
	/// </summary>
	public sealed class GImeContext : IDisposable, IImeContext	{
		
		private IntPtr himc;		// HIMC
		private Control owner;

		/// <summary>
		/// 每個 控制項 都有一個獨立的 GImeContext 實體	
		/// </summary>
		/// <param name="owner"></param>
		public GImeContext(Control owner){
			this.owner=owner;
		}
	  
		/// <summary>
		/// Destructor for the object, which in turn just calls Dispose();
		/// </summary>
		~GImeContext(){
			this.Dispose(false);
		}
	  

		/// <summary>
		/// Standard implementation of the IDisposable pattern.
		/// </summary>
		public void Dispose(){
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	  
		
		/// <summary>
		/// 釋放 HIMC
		/// </summary>
		private void Dispose(bool disposing){
			
			// Destroying only a non-zero handle and then clearing it makes repeated Dispose calls
			// harmless.
			if(himc != IntPtr.Zero){
				Win32NativeMethods.ImmDestroyContext(new HandleRef(owner,himc));
				himc=IntPtr.Zero;
			}
		}

		/// <summary>
		/// 建立
		/// </summary>
		public void InitImeContext(){
			if( himc == IntPtr.Zero ){
				this.himc = Win32NativeMethods.ImmCreateContext();
			}
		}

		/// <summary>
		/// 設定輸入法的啟用模式
		/// </summary>
		/// <param name="imeMode"></param>
		public void SetImeStatus( ImeMode imeMode ){
		
			                                        
			if( imeMode == ImeMode.Inherit )	{
				return;
			}

			// A mode value of 0 is ignored just like Inherit.
			if( imeMode == 0 )	{
				return;
			}

			// If IME is not supported on this platform, ignore this call
			ImeMode[] modes = ImeModeConversion.InputLanguageTable;
			// On platforms without IME support the call does nothing.
			if (modes == ImeModeConversion.UnsupportedTable){
				return;
			}

			// 取得控制項的 handle
			IntPtr controlHandle = this.ControlHandle;

			// A context is created lazily the first time a mode is set.
			InitImeContext();

			bool enable = imeMode != ImeMode.Disable;
		
			HandleRef rHimc = new HandleRef(this, himc);

			// Disable associates a null context with the control, which detaches the IME from its
			// window.
			if (enable){
				Win32NativeMethods.ImmAssociateContext(new HandleRef(this,controlHandle), rHimc );
			}else{
				// 清空 HIME
				Win32NativeMethods.ImmAssociateContext(new HandleRef(this,controlHandle), Win32NativeMethods.NullHandleRef);
			}
			// ... and then explicitly enable/disable the IME for this context
			SetOpenStatus(enable);

			// The reassignments of imeMode in this switch are not read afterwards; only the
			// SetOpenStatus calls take effect.
			switch(imeMode) {
				case ImeMode.On:
					imeMode = ImeMode.Hiragana;
					break;
				case ImeMode.Off:
					if ( modes != ImeModeConversion.JapaneseTable){
					//中文、韓文
					imeMode = ImeMode.Alpha;
					}else{
					 //日文：
						SetOpenStatus(false);
					}
					break;
				case ImeMode.Close:
					// Close leaves the Korean IME open, while other languages close it.
					if ( modes == ImeModeConversion.KoreanTable){
						imeMode = ImeMode.Alpha;
					}else{
						SetOpenStatus(false);
					}
					break;
			}
		}
	  
		
		/// <summary>
		/// Platform SDK: IMM
		/// 設定輸入狀態的開閉 : 如果為 false 則表示用英文輸入
		/// </summary>
		/// <param name="open"></param>
		public void SetOpenStatus(bool open){
			InitImeContext();
			HandleRef rHimc=new HandleRef(this, himc);
			Win32NativeMethods.ImmSetOpenStatus(rHimc, open);
		}

		/// <summary>
		/// 取得 目前的輸入模式為何
		/// </summary>
		/// <returns></returns>
		public ImeMode GetImeMode( ){
			IntPtr inHandle = IntPtr.Zero;
			ImeMode imeMode = ImeMode.NoControl;

			ImeMode[] modes = ImeModeConversion.InputLanguageTable;
			if (modes == ImeModeConversion.UnsupportedTable) {
				imeMode = ImeMode.Inherit;
			}else{

				HandleRef rh=new HandleRef(this,himc);
			  
				// The index into the language table follows the open flag and the conversion bits
				// 1, 2 and 8 tested below.
				if (!this.IsOpen()){
					imeMode = modes[3];
				}else{
					int fdwConversion = 0;
					int fdwSentence = 0;
					Win32NativeMethods.ImmGetConversionStatus(rh, ref fdwConversion, ref fdwSentence);

					if ((fdwConversion & 1) != 0) {
						if ((fdwConversion & 2) != 0) {
							imeMode = ((fdwConversion & 8) != 0) ? modes[6] : modes[7];
						}else {
							imeMode = ((fdwConversion & 8) != 0) ? modes[4] : modes[5];
						}
					}else{
						imeMode = ((fdwConversion & 8) != 0) ? modes[8] : modes[9];
					}
				}
			}
			return imeMode;
		}
	 
		/// <summary>
		/// 會使用 HIMC
		/// 判斷目前的輸入模式 -- 之前開啟輸入模式後，各個控制項是否有各自的狀態
		/// </summary>
		/// <returns></returns>
		public bool IsOpen(){
			HandleRef rHimc=new HandleRef(this, himc);
			return Win32NativeMethods.ImmGetOpenStatus(rHimc);
		}

		/// <summary>
		/// 取得控制項目前的 輸入模式狀態可否 -- 不會使用 HIMC
		/// </summary>
		/// <returns></returns>
		public static bool IsOpen(IntPtr handle){
			HandleRef rHandle=new HandleRef(null,handle);
			// Reads the window's own input context, not the one this instance created.
			IntPtr inHandle = Win32NativeMethods.ImmGetContext( rHandle );
			bool result = false;
			if( inHandle != IntPtr.Zero )
			{
				result = Win32NativeMethods.ImmGetOpenStatus( new HandleRef(null,inHandle) );
				Win32NativeMethods.ImmReleaseContext( rHandle, new HandleRef(null,inHandle) );
			}

			return result;
		}


		/// <summary>
		/// 取得控制項目前的 輸入模式 -- 不會使用 HIMC
		/// </summary>
		/// <returns></returns>
		public static ImeMode GetImeMode( IntPtr handle ){
			IntPtr inHandle = IntPtr.Zero;
			ImeMode imeMode = ImeMode.NoControl;


			HandleRef rHandle=new HandleRef(null,handle);

			ImeMode[] modes = ImeModeConversion.InputLanguageTable;
			if (modes == ImeModeConversion.UnsupportedTable) {
				imeMode = ImeMode.Inherit;
			}else{

				inHandle = Win32NativeMethods.ImmGetContext( rHandle );
				// A window without an input context reports Disable.
				if( inHandle == IntPtr.Zero ){
					imeMode = ImeMode.Disable;
				}else if(!IsOpen(handle)){
					imeMode = modes[3];
				}else{
					int fdwConversion = 0;
					int fdwSentence = 0;
					Win32NativeMethods.ImmGetConversionStatus(new HandleRef(null,inHandle), ref fdwConversion, ref fdwSentence);

					if ((fdwConversion & 1) != 0) {
						if ((fdwConversion & 2) != 0) {
							imeMode = ((fdwConversion & 8) != 0) ? modes[6] : modes[7];
						}
						else {
							imeMode = ((fdwConversion & 8) != 0) ? modes[4] : modes[5];
						}
					}
					else {
						imeMode = ((fdwConversion & 8) != 0) ? modes[8] : modes[9];
					}

				}

				// Every context taken by ImmGetContext is released before returning.
				if( inHandle != IntPtr.Zero ){
					Win32NativeMethods.ImmReleaseContext( rHandle, new HandleRef(null,inHandle) );
				}

			}

			return imeMode;
		}



		/// <summary>
		/// HIMC
		/// </summary>
		public IntPtr HIMC{
			get{
				return this.himc;
			}
		}


		/// <summary>
		/// Control Handle
		/// </summary>
		private IntPtr ControlHandle {
			get {
				// Reading Handle creates the owner's window handle if it does not exist yet.
				return this.owner.Handle;
			}
		}

	}

}
