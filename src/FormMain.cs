/*
 * Lists the years that have health-guidance records for the host's active organisation, each with
 * a check box that starts ticked only for the host's checkup year, and copies the ticked years
 * with mmEngHgCopy.doCopy. mmActivePlugin must be set before the form loads, because Load takes
 * the organisation, title and year from it. Failures in loading or copying are shown in a message
 * box and set mmStatus to -1 instead of being thrown on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace mm50PlgHgCopy
{
    public partial class FormMain : Form
    {
        internal mmPlugin mmActivePlugin = null;
        // 0: years listed, 1: a copy finished, -1: loading or a copy failed.
        internal int mmStatus = 0;

        private mm50simple.mm団体 x団体 = null;
        private DataTable dt年度 = null;

        public FormMain()
        {
            InitializeComponent();
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            x団体 = mmActivePlugin.xActive団体;
            this.Text = mmActivePlugin.タイトル;
            try
            {
                dt年度 = mmEngHgCopy.get保健指導年度(x団体);
                // The check column is added to the query result and moved to position 0 so it
                // shows first in the grid. It stays the only editable column, because 年度 and 件数
                // are made read-only below.
                dt年度.Columns.Add("選択", typeof(bool)).SetOrdinal(0);
                foreach (DataRow r in dt年度.Rows)
                {
                    // Only the year part of x健診年度 is compared: with a checkup year of 2024-04-01,
                    // the 2024 row is ticked and 2023 is not.
                    r["選択"] = Convert.ToInt32(r["年度"]) == mmActivePlugin.x健診年度.Year;
                }
                dgv年度.DataSource = dt年度;
                dgv年度.Columns["年度"].ReadOnly = true;
                dgv年度.Columns["件数"].ReadOnly = true;
                mmStatus = 0;
            }
            catch (Exception ex)
            {
                showError(ex);
            }
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            try
            {
                // Commits a check box that is still being edited, so the last click reaches dt年度
                // before its rows are read.
                dgv年度.EndEdit();
                var yy = new List<int>();
                foreach (DataRow r in dt年度.Rows)
                {
                    if ((bool)r["選択"]) yy.Add(Convert.ToInt32(r["年度"]));
                }
                Cursor = Cursors.WaitCursor;
                // No year chosen is left to doCopy: the database rejects "in ()" and the copy rolls back.
                mmEngHgCopy.doCopy(x団体, yy);
                // The cursor is restored here only on success; on failure showError restores it.
                Cursor = Cursors.Default;
                mmStatus = 1;
                MessageBox.Show(this, "コピーが終了しました。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                showError(ex);
            }
        }

        private void showError(Exception ex)
        {
            Cursor = Cursors.Default;
            mmStatus = -1;
            MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
