/*
 * Acts as the host's plugin entry point: doShow stores the group and checkup year from the host
 * parameter on this instance, then opens FormMain modelessly over the host form and hands it this
 * plugin so the form can read those fields.
 */
using System;
using System.Windows.Forms;

namespace mm50PlgHgCopy
{
    public class mmPlugin : mm50simple.mmPluginBase
    {
        internal mm50simple.mm団体 xActive団体 = null;
        internal DateTime x健診年度 = new DateTime();

        internal int xStatus = 0;

        public int Status { get { return xStatus; } }
        public string Version { get { return Norrevo.Multimarker.Utils.mm50DllUtils.myAppVersion(); } }

        public override void doInit()
        {
            // doInit
        }
        public override void doShow(mm50simple.mmPluginParameter pa)
        {
            System.Windows.Forms.Form frm親Form = (System.Windows.Forms.Form)pa.親フォーム ;

            xActive団体 = pa.団体;
            x健診年度 = pa.健診年度;

            // Plugin ローカル変数設定
            FormMain frm = new FormMain();

            // MainForm に Plugin ローカル変数設定
            frm.mmActivePlugin = this;
            frm.Show(frm親Form);
            // Show returns at once, so this captures the form's status right after it opens, not
            // after it closes.
            xStatus = frm.mmStatus;
        }

        public string タイトル { get { return Norrevo.Multimarker.Utils.mm50DllUtils.myAppTitle(); } }
        public string 説明 { get { return @"＠＠＠"; } }
    }
}
