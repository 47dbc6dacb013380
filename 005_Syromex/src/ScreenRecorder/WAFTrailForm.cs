/*
 * A trial-hint dialog that lists two localized screen-recorder rows, hides Register once the
 * product is registered, and sizes itself to the list when shown. Buy and Register set
 * TrailFormDialogResult and close with OK. Continue closes with Cancel and leaves that field
 * unchanged, so the field carries a choice only after OK.
 */
using System;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using DrFone.Reg;


namespace Syromex.ScreenRecorder {
    public partial class WAFTrailForm : GHostForm {

        public TrailFormDialog TrailFormDialogResult;

        TableTrailControl screenRecorderControl;

        #region Method

        public WAFTrailForm()
            : base() {

            InitializeComponent();
            AddTableControl();
             this.Text = "";
            btnRegister.Visible = !DrFoneProductReg.Registered;
        }

        private void AddTableControl() {
            screenRecorderControl = new TableTrailControl( DORLAVIO.Localization.ML.GetText( "INF_WAF_ScreenRecorder" ) );
            string strDesc = DORLAVIO.Localization.ML.GetText( "INF_ScreenRecorder_Desc" );
            
            screenRecorderControl.ContentDesc = strDesc;

            screenRecorderControl.AddItem( DORLAVIO.Localization.ML.GetText( "INF_WAF_TrailScreenRow1" ), false, true );
            screenRecorderControl.AddItem( DORLAVIO.Localization.ML.GetText( "INF_WAF_TrailScreenRow2" ), false, true );
            
            screenRecorderControl.InvokeFolde();

            this.listBox.GControls.Add( screenRecorderControl );
        }

        #endregion

        #region Event Handle

        private void btnBuyNow_Click( object sender, EventArgs e ) {
            TrailFormDialogResult = TrailFormDialog.Buy;
            this.DialogResult = DialogResult.OK;
        }

        private void btnContinue_Click( object sender, EventArgs e ) {
            this.DialogResult = DialogResult.Cancel;
        }

        private void btnRegister_Click( object sender, EventArgs e ) {
            TrailFormDialogResult = TrailFormDialog.Register;
            this.DialogResult = DialogResult.OK;
        }

        private void WAFTrailForm_ShowWindow( object sender, DORLAVIO.Forms.ShowWindowEventArgs e ) {
            CheckFormPosition();
        }

        #endregion

        #region Method

        /// <summary>
        /// 捉取位置
        /// </summary>
        private void CheckFormPosition() {
            // Resetting the height to 0 first makes the < 140 test pass, so the list takes the row
            // control's height. For a control height of 100: panel 98 + 100 + 12 = 210, form 210 +
            // 126 = 336, and buttons sit at 336 - 112 = 224.
            listBox.Height = 0;
            listBox.Height += screenRecorderControl != null && listBox.Height < 140 ? screenRecorderControl.Height : 0;
            pnlBg.Height = listBox.Top + listBox.Height + 12;
            this.Height = pnlBg.Height + 126;
            int height = Screen.PrimaryScreen.WorkingArea.Height;
            // Centres the form vertically in the primary screen's working area, e.g. (1040 - 336)
            // / 2 = 352.
            this.Top = (height - this.Height) / 2;
            int mb = 112;
            btnRegister.Top = this.Height - mb;
            btnBuyNow.Top = this.Height - mb;
            btnContinue.Top = this.Height - mb;
        }

        #endregion
    }
}
