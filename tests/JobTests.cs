/*
 * Tests the plug-in end to end against the seeded database of organisation 1: opening the form
 * from a host window, the per-year summary, the rows a copy writes and whether a rerun repeats
 * them, and a copy with no year. All tests share one database, so the copy tests compare snapshots
 * taken before and after instead of assuming a clean start.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using mm50simple;
using Xunit;

namespace mm50PlgHgCopy.Tests
{
    // Runs against the host database loaded by stubs/db-up.sh: guidance records for 2023 (4) and 2024 (2).
    public class JobTests
    {
        static readonly mm団体 dn = new mm団体(1);

        /// <summary>
        /// Flattens a query result into one string, with columns joined by "|" and rows by ";", so
        /// an expected table can be written as one literal. A NULL comes out as an empty field,
        /// because DBNull converts to an empty string.
        /// </summary>
        static string values(string sql)
        {
            return string.Join(";", mm40Database.doSqlQuery(sql).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        static string allRows()
        {
            // Snapshots both tables that doCopy writes, each ordered by its first column so that
            // two snapshots of the same data compare equal.
            return values($"select * from {dn.Tables.sql保健指導連携データ} order by 1") + values($"select * from {dn.Tables.sql判定結果} order by 1");
        }

        [Fact]
        public void doShow_opens_FormMain_owned_by_the_host_window_with_this_years_row_checked()
        {
            using (var host = new Form())
            {
                host.Show();
                var plugin = new mmPlugin();
                plugin.doInit();
                plugin.doShow(new mmPluginParameter { 団体 = dn, 健診年度 = new DateTime(2024, 4, 1), 親フォーム = host });

                // The form must be the only form owned by the host window, and doShow returns
                // while the form is still open.
                var frm = Assert.IsType<FormMain>(Assert.Single(host.OwnedForms));
                Assert.Equal(0, plugin.Status);
                var grid = frm.Controls.OfType<DataGridView>().Single();
                // Years are listed newest first, and only 2024 is ticked because that is the
                // checkup year passed in.
                Assert.Equal(new[] { "True 2024", "False 2023" },
                    grid.Rows.Cast<DataGridViewRow>().Select(r => $"{r.Cells["選択"].Value} {r.Cells["年度"].Value}"));
                frm.Close();
            }
        }

        [Fact]
        public void get保健指導年度_counts_each_year_newest_first()
        {
            var dt = mmEngHgCopy.get保健指導年度(dn);
            // Each row is year then count, for example "2024|2", with the newest year first.
            Assert.Equal(new[] { "2024|2", "2023|4" }, dt.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
        }

        [Fact]
        public void doCopy_fills_the_linkage_rows_and_last_years_code_and_a_rerun_replaces_them()
        {
            var yy = new List<int> { 2023, 2024 };
            // Running the same years twice must give identical rows, which shows that a rerun
            // replaces the earlier copy rather than adding to it.
            mmEngHgCopy.doCopy(dn, yy);
            string first = allRows();
            mmEngHgCopy.doCopy(dn, yy);
            Assert.Equal(first, allRows());

            string link = dn.Tables.sql保健指導連携データ;
            Assert.Equal("101|2;102|3;103|4;104|1;201|1;202|4",
                values($"select 保健指導_健診データ番号, 保健指導_実施時点コード from {link} order by 1"));
            // Evaluated: course and practitioner look-ups, first interview, goal and final evaluation.
            Assert.Equal("1|1|3|動機付け支援コース|1|2023-07-01|1|山田 花子|90.0|69.0|130|2024-01-10|佐藤 太郎|84.0|1|3|毎日歩く|初回面接|最終評価||",
                values($@"select 保健指導_支援レベル, 保健指導_指導区分, 保健指導_行動変容ステージ, 保健指導_コース名, 保健指導_対象者,
                    保健指導_初回_実施日, 保健指導_初回_実施者, 保健指導_初回_実施者氏名, 保健指導_初回_腹囲, 保健指導_目標_体重,
                    保健指導_目標_収縮期血圧, 保健指導_評価_実施日, 保健指導_評価_実施者氏名, 保健指導_評価_腹囲, 保健指導_評価_生活改善_食事,
                    保健指導_評価_確認回数, 保健指導_初回_行動目標, 保健指導_初回_コメント, 保健指導_評価_コメント, 保健指導_中断日, 保健指導_中断事由
                    from {link} where 保健指導_健診データ番号 = 101"));
            // Dropped out, and no first interview: NULL where the record lacks them.
            Assert.Equal("2023-10-01|転居|95.0||;||||",
                values($@"select 保健指導_中断日, 保健指導_中断事由, 保健指導_初回_腹囲, 保健指導_目標_腹囲, 保健指導_評価_実施日
                    from {link} where 保健指導_健診データ番号 in (102, 103) order by 1"));
            // Record 205 gets no code, so the column is NULL and shows as an empty field.
            Assert.Equal("201|2;202|3;203|4;205|",
                values($"select 判定結果_健診データ番号, 昨年度_保健指導_実施時点コード from {dn.Tables.sql判定結果} where 判定結果_健診データ番号 > 200 order by 1"));
        }

        [Fact]
        public void doCopy_with_no_year_throws_and_changes_nothing()
        {
            mmEngHgCopy.doCopy(dn, new List<int> { 2023 });
            string before = allRows();
            // An empty year list makes doCopy throw, and the next check shows that none of its
            // writes remain.
            Assert.Throws<SqlException>(() => mmEngHgCopy.doCopy(dn, new List<int>()));
            Assert.Equal(before, allRows());
        }
    }
}
