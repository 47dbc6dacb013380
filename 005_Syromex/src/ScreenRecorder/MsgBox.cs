/*
 * Shows a skinned modal message box in place of MessageBox. The static Show, ShowInfo and ShowWarn
 * overloads go through ShowBox, which sets the text, button set, icon, default button, custom
 * labels and numeric tag, then DoShowBox opens the box modally. On Load, InitBox picks the icon,
 * shows one to three right-aligned buttons, sizes them to their text and resizes the form to fit
 * the message before it is centered. Boxes opened by ShowBox go into a static list, so
 * CloseAllMsgBox can close every box or only those with a given tag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using DORLAVIO.Ctrls;
using DORLAVIO.Localization;

namespace Syromex.ScreenRecorder {
	public class MsgBox : GHostForm {
		/// <summary>
		/// Set only while CloseAllMsgBox runs, so that FormClosed leaves the result alone.
		/// </summary>
		private static bool autoClose = false;
		private const string IMG_NONE = @"";
		private const string IMG_INFO = @"ImgIcon(Information)";
		private const string IMG_QUES = @"ImgIcon(Question)";
		private const string IMG_WARN = @"ImgIcon(Warning)";
		private const string IMG_ERROR = @"ImgIcon(Warning)";
		/// <summary>
		/// Lower bounds InitBox applies when it shrinks the form for a short message.
		/// </summary>
		private const int MIN_WIDTH = 450;
		private const int MIN_HEIGHT = 240;

		private System.ComponentModel.IContainer components = null;
		private GImage imgIcon;
		private GButton btn2;
		private GButton btn3;
		private GButton btn1;
		private GBoldLabel lblMessage;
		private GCheckBox cbNoShow;

		private MessageBoxButtons buttons;
		private MessageBoxIcon icon = MessageBoxIcon.Asterisk;
		/// <summary>
		/// Defaults to Button1; the overload with noShowAgain never sets it.
		/// </summary>
		private MessageBoxDefaultButton defaultButton;
		/// <summary>
		/// An empty label makes InitBox use the localized default text for that button's role.
		/// </summary>
		private string btn1Text = string.Empty;
		private string btn2Text = string.Empty;
		private string btn3Text = string.Empty;

		public MsgBox() {
			InitializeComponent();
			// Clears the "Information" caption set by InitializeComponent.
			this.Text = "";
			this.ShowInTaskbar = false;
			cbNoShow.Text = ML.GetText("INF_NoShowAgain", "No show in next time");
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.btn2 = new GButton();
			this.btn3 = new GButton();
			this.imgIcon = new GImage();
			this.btn1 = new GButton();
			this.cbNoShow = new GCheckBox();
			this.lblMessage = new GBoldLabel();
			((System.ComponentModel.ISupportInitialize)(this.imgIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// btn2
			// 
			this.btn2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btn2.BackColor = Color.Transparent;
			this.btn2.BackgroundSkin = "ButtonWhite";
			this.btn2.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btn2.Location = new Point(340, 111);
			this.btn2.Name = "btn2";
			this.btn2.Size = new Size(92, 30);
			this.btn2.TabIndex = 1;
			this.btn2.Text = "No";
			// 
			// btn3
			// 
			this.btn3.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btn3.BackColor = Color.Transparent;
			this.btn3.BackgroundSkin = "ButtonWhite";
			this.btn3.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btn3.Location = new Point(444, 111);
			this.btn3.Name = "btn3";
			this.btn3.Size = new Size(92, 30);
			this.btn3.TabIndex = 2;
			this.btn3.Text = "Cancel";
			this.btn3.Visible = false;
			// 
			// imgIcon
			// 
			this.imgIcon.ErrorImage = null;
			this.imgIcon.InitialImage = null;
			this.imgIcon.Location = new Point(20, 36);
			this.imgIcon.Margin = new Padding(0);
			this.imgIcon.Name = "imgIcon";
			this.imgIcon.Size = new Size(40, 40);
			this.imgIcon.SizeMode = PictureBoxSizeMode.CenterImage;
			this.imgIcon.SkinName = IMG_INFO;
			this.imgIcon.TabIndex = 4;
			// 
			// btn1
			// 
			this.btn1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btn1.BackColor = Color.Transparent;
			this.btn1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btn1.Location = new Point(238, 111);
			this.btn1.Name = "btn1";
			this.btn1.Size = new Size(92, 30);
			this.btn1.Text = "Yes";
			// 
			// cbNoShow
			// 
			this.cbNoShow.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.cbNoShow.AutoSize = true;
			this.cbNoShow.Location = new Point(24, 116);
			this.cbNoShow.Name = "cbNoShow";
			this.cbNoShow.Size = new Size(197, 18);
			this.cbNoShow.TabIndex = 3;
			this.cbNoShow.TabStop = true;
			this.cbNoShow.Text = "Don't remind me the next time";
			// 
			// lblMessage
			// 
			this.lblMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.lblMessage.BackColor = Color.FromArgb(0, 0, 0, 23);
			this.lblMessage.BoldColor = Color.FromArgb(64, 64, 64);
			this.lblMessage.CenterLeft = true;
			this.lblMessage.LabelText = "Message";
			this.lblMessage.LineSpace = 2;
			this.lblMessage.Location = new Point(78, 36);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new Size(458, 40);
			this.lblMessage.TabIndex = 5;
			this.lblMessage.TabStop = true;
			// 
			// MsgBox
			// 
			this.AutoScaleDimensions = new SizeF(7F, 14F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.FromArgb(250, 248, 248);
			this.CancelButton = (IButtonControl)this.btn3;
			this.ClientSize = new Size(556, 161);
			this.Font = new Font("Tahoma", 9F);
			this.ForeColor = Color.FromArgb(64, 64, 64);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.FullSkin = true;
			this.GControls.Add(this.imgIcon);
			this.GControls.Add(this.lblMessage);
			this.GControls.Add(this.btn3);
			this.GControls.Add(this.btn2);
			this.GControls.Add(this.btn1);
			this.GControls.Add(this.cbNoShow);
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MsgBox";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SkinName = "TrialHintForm";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Information";
			this.FormClosed += new FormClosedEventHandler(this.MsgBox_FormClosed);
			this.Load += new EventHandler(this.MsgBox_Load);
			this.PreviewKeyDown += new PreviewKeyDownEventHandler(this.MsgBox_PreviewKeyDown);
			((System.ComponentModel.ISupportInitialize)(this.imgIcon)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// InitBox runs first because it changes Width and Height, which the centering below uses.
		/// For example, a 500-wide box over a main form at Left 100 and Width 800 gets Left 100 +
		/// 150 = 250. A missing or minimized main form, or a negative result, centers the box in
		/// the working area instead.
		/// </summary>
		private void MsgBox_Load(object sender, EventArgs e) {
			InitBox();
			if (Global.MainForm != null) {
				Global.MainForm.Activate();
			}
			if (Global.MainForm != null && Global.MainForm.WindowState != FormWindowState.Minimized) {
				this.Left = Global.MainForm.Left + (Global.MainForm.Width - this.Width) / 2;
				this.Top = Global.MainForm.Top + (Global.MainForm.Height - this.Height) / 2;
			} else {
				var workAreaRect = SystemInformation.WorkingArea;
				this.Left = (workAreaRect.Width - this.Width) / 2;
				this.Top = (workAreaRect.Height - this.Height) / 2;
			}
			if (this.Left < 0 || this.Top < 0) {
				var workAreaRect = SystemInformation.WorkingArea;
				this.Left = (workAreaRect.Width - this.Width) / 2;
				this.Top = (workAreaRect.Height - this.Height) / 2;
			}
		}

		private void InitBox() {
			imgIcon.SkinName = IMG_NONE;
			switch (icon) {
				case MessageBoxIcon.Asterisk:
					imgIcon.SkinName = IMG_INFO;
					break;
				case MessageBoxIcon.Question:
					imgIcon.SkinName = IMG_QUES;
					break;
				case MessageBoxIcon.Exclamation:
					imgIcon.SkinName = IMG_WARN;
					break;
				case MessageBoxIcon.Hand:
					// The error icon comes from the system icon set, not from a skin.
					imgIcon.Image = System.Drawing.SystemIcons.Error.ToBitmap();
					break;
				// With no icon, the label moves left into the icon's space: Left goes from 78 to
				// 20 and Width from 458 to 510.
				default:
					imgIcon.SkinName = IMG_NONE;
					lblMessage.Left = imgIcon.Left;
					lblMessage.Width = lblMessage.Width + imgIcon.Width + 12;
					break;
			}

			// btn2 shows for every set except OK; btn3 shows only for three-button sets.
			btn2.Visible = (buttons != MessageBoxButtons.OK);
			btn3.Visible = (buttons == MessageBoxButtons.YesNoCancel || buttons == MessageBoxButtons.AbortRetryIgnore);

			if (!btn3.Visible) {
				this.Width = 500;
			}
			// Buttons shift right so the rightmost slot is always filled: with two buttons, btn1
			// moves to 340 and btn2 to 444; with one, btn1 moves to 444.
			if (!btn3.Visible) {
				if (btn2.Visible) {
					btn1.Left = btn2.Left;
					btn2.Left = btn3.Left;
				} else {
					btn1.Left = btn3.Left;
				}
			}
			if (btn1Text == "") {
				btn1.Text = buttons == MessageBoxButtons.OK || buttons == MessageBoxButtons.OKCancel
					? ML.GetText("INF_OK", "OK") : ML.GetText("INF_Yes", "Yes");
			} else {
				btn1.Text = btn1Text;
			}
			if (btn2Text == "") {
				btn2.Text = buttons == MessageBoxButtons.OKCancel
					? ML.GetText("INF_Cancel", "Cancel") : ML.GetText("INF_No", "No");
			} else {
				btn2.Text = btn2Text;
			}
			btn3.Text = btn3Text == "" ? ML.GetText("INF_Cancel", "Cancel") : btn3Text;
			// Sizing runs right to left, so each widened button pushes its left neighbour further
			// left.
			AdjustButton(btn3, btn2);
			AdjustButton(btn2, btn1);
			AdjustButton(btn1);

			// AbortRetryIgnore and RetryCancel keep the designer results, OK for btn1 and No for
			// btn2.
			switch (buttons) {
				case MessageBoxButtons.OK:
				case MessageBoxButtons.OKCancel:
					btn1.DialogResult = System.Windows.Forms.DialogResult.OK;
					btn2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
					break;
				case MessageBoxButtons.YesNoCancel:
				case MessageBoxButtons.YesNo:
					btn1.DialogResult = System.Windows.Forms.DialogResult.Yes;
					btn2.DialogResult = System.Windows.Forms.DialogResult.No;
					break;
			}

			// Matches the form's CancelButton, so btn3 always returns Cancel.
			btn3.DialogResult = System.Windows.Forms.DialogResult.Cancel;

			// Asking for a hidden button as default leaves focus unchanged.
			switch (defaultButton) {
				case System.Windows.Forms.MessageBoxDefaultButton.Button1:
					btn1.Focus();
					break;
				case System.Windows.Forms.MessageBoxDefaultButton.Button2:
					if (btn2.Visible) {
						btn2.Focus();
					}
					break;
				case System.Windows.Forms.MessageBoxDefaultButton.Button3:
					if (btn3.Visible) {
						btn3.Focus();
					}
					break;
			}

			// A message narrower than the label shrinks the form and centers the text. With a 200
			// px text and ScaleX 1: width 361 is raised to 450, and height 153 (34% of 450) is
			// raised to 240.
			var text = lblMessage.LabelText;
			var adjustValue = (int)(161 * Global.ScaleX);
			var width = TextRenderer.MeasureText(text, lblMessage.Font).Width;
			if (width < lblMessage.Width) {
				var newWidth = width + adjustValue;
				this.Width = newWidth > MIN_WIDTH ? newWidth : MIN_WIDTH;
				var newHeight = (int)(this.Width * 0.34);
				this.Height = newHeight > MIN_HEIGHT ? newHeight : MIN_HEIGHT;
				lblMessage.CenterText = true;
			}

			var height = lblMessage.LineCount * (lblMessage.ItemHeight + 2) + 6;
			if (lblMessage.Height < height) {
				lblMessage.Height = height;
				this.Height += lblMessage.Top + height - (btn1.Top - 12);
			}

			if (this.Width <= 0 || this.Height <= 0) {
				this.Width = (int)(250 * Global.ScaleX);
				this.Height = (int)(150 * Global.ScaleX);
			}

			// The buttons are anchored right, so widening the form by the overlap moves them clear
			// of the checkbox.
			if (cbNoShow.Visible && cbNoShow.Left + cbNoShow.Width > btn1.Left - 12) {
				this.Width += (cbNoShow.Left + cbNoShow.Width) - (btn1.Left - 12);
			}
		}

		/// <summary>
		/// Gives each button 24 px of padding around its text, growing it to the left so its right
		/// edge stays put. For example, 80 px of text in a 92 px button moves Left by 12 and sets
		/// Width to 104. prevBtn is then placed 10 px to the left.
		/// </summary>
		private void AdjustButton(GButton btn, GButton prevBtn = null) {
			if (!btn.Visible) {
				return;
			}
			var textWidth = Global.GetControlTextWidth(btn, true);
			if (textWidth > btn.Width - 24) {
				btn.Left = btn.Left - (textWidth + 24 - btn.Width);
				btn.Width = textWidth + 24;
			}
			if (prevBtn != null) {
				prevBtn.Left = btn.Left - 10 - prevBtn.Width;
			}
		}

		public static DialogResult Show(string text) {
			return ShowBox(text);
		}

		public static DialogResult Show(string text, MessageBoxButtons buttons) {
			return ShowBox(text, buttons);
		}

		public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon) {
			return ShowBox(text, buttons, icon);
		}

		public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon, string btn1Text = "", string btn2Text = "", string btn3Text = "") {
			return ShowBox(text, buttons, icon, MessageBoxDefaultButton.Button1, btn1Text, btn2Text, btn3Text);
		}

		public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon, out bool noShowAgain) {
			return ShowBox(text, buttons, icon, out noShowAgain);
		}

		/// <summary>
		/// A non-zero tag lets CloseAllMsgBox close this box on its own.
		/// </summary>
		public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, string btn1Text = "", string btn2Text = "", string btn3Text = "", int tag = 0) {
			return ShowBox(text, buttons, icon, defaultButton, btn1Text, btn2Text, btn3Text, tag);
		}

		public static DialogResult ShowInfo(string text) {
			return ShowBox(text);
		}

		public static DialogResult ShowWarn(string text) {
			return ShowBox(text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
		}

		/// <summary>
		/// Tag 101 marks restore warnings for CloseAllMsgBox(101).
		/// </summary>
		public static DialogResult ShowRestoreWarn(string text) {
			return ShowBox(text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, "", "", "", 101);
		}

		/// <summary>
		/// Filled by ShowBox; entries are removed by FormClosed and CloseAllMsgBox under lockObj.
		/// </summary>
		private static List<MsgBox> msgBoxList = new List<MsgBox>();
		private static object lockObj = new object();

		/// <summary>
		/// Tag 0 closes every box; any other tag closes only boxes whose Tag matches. The loop runs
		/// backwards because it removes entries. FormClosed takes the same lock on the same thread,
		/// which a lock allows. List.Remove does nothing if FormClosed has already removed the box.
		/// </summary>
		public static void CloseAllMsgBox(int tag = 0) {
			autoClose = true;

			MsgBox msgBox = null;
			lock (lockObj) {
				for (int i = msgBoxList.Count - 1; i >= 0; --i) {
					msgBox = msgBoxList[i];
					if (tag == 0 || (msgBox.Tag != null && (int)msgBox.Tag == tag)) {
						msgBox.DialogResult = DialogResult.None;
						msgBox.Close();
						msgBoxList.Remove(msgBox);
					}
				}
			}

			autoClose = false;
		}

		/// <summary>
		/// Closes the boxes tagged 102.
		/// </summary>
		public static void CloseiTunesMsgBox() {
			CloseAllMsgBox(102);
		}

		private static DialogResult ShowBox(string text, MessageBoxButtons buttons = MessageBoxButtons.OK,
			MessageBoxIcon icon = MessageBoxIcon.Asterisk, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1,
			string btn1Text = "", string btn2Text = "", string btn3Text = "", int tag = 0) {
			// The using block disposes the box once ShowDialog returns.
			using (var msgBox = new MsgBox()) {
				msgBoxList.Add(msgBox);

				msgBox.lblMessage.LabelText = text;
				msgBox.cbNoShow.Visible = false;
				msgBox.buttons = buttons;
				msgBox.icon = icon;
				msgBox.defaultButton = defaultButton;
				msgBox.btn1Text = btn1Text;
				msgBox.btn2Text = btn2Text;
				msgBox.btn3Text = btn3Text;
				msgBox.Tag = tag;

				return DoShowBox(msgBox);
			}
		}

		/// <summary>
		/// Same as the main ShowBox but with the checkbox shown; the default button stays Button1.
		/// </summary>
		private static DialogResult ShowBox(string text, MessageBoxButtons buttons, MessageBoxIcon icon, out bool noShowAgain) {
			using (var msgBox = new MsgBox()) {
				msgBoxList.Add(msgBox);

				msgBox.lblMessage.LabelText = text;
				msgBox.cbNoShow.Visible = true;
				msgBox.buttons = buttons;
				msgBox.icon = icon;

				var dialogResult = DoShowBox(msgBox);

				// Read before the using block disposes the box.
				noShowAgain = msgBox.cbNoShow.Checked;

				return dialogResult;
			}
		}

		/// <summary>
		/// The owner is the active form if there is one, else the main form, else none.
		/// </summary>
		private static DialogResult DoShowBox(MsgBox msgBox) {
			DialogResult result;
			if (Form.ActiveForm != null) {
				result = msgBox.ShowDialog(Form.ActiveForm);
			} else if (Global.MainForm != null) {
				result = msgBox.ShowDialog(Global.MainForm);
			} else {
				result = msgBox.ShowDialog();
			}
			return result;
		}

		private void MsgBox_FormClosed(object sender, FormClosedEventArgs e) {
			lock (lockObj) {
				msgBoxList.Remove(this);
			}
			// Boxes closed by CloseAllMsgBox keep the result set there.
			if (autoClose) return;
			// A YesNo box has no Cancel button. Closing it from the title bar therefore counts as
			// No. Mono reports a button's close as UserClosing too, so the result decides.
			if (buttons == MessageBoxButtons.YesNo && DialogResult != System.Windows.Forms.DialogResult.Yes) {
				DialogResult = System.Windows.Forms.DialogResult.No;
			}
		}

		/// <summary>
		/// KeyPreview routes Escape here, where it clicks btn3 if visible, else btn2, else btn1.
		/// </summary>
		private void MsgBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
			if (e.KeyCode == Keys.Escape) {
				if (btn3.Visible) {
					btn3.PerformClick();
				} else if (btn2.Visible) {
					btn2.PerformClick();
				} else {
					btn1.PerformClick();
				}
			}
		}
	}
}
