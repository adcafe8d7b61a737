/*
 * Rebuilds the guidance linkage table for a chosen list of years inside a single transaction. It
 * deletes the existing rows for those years, inserts one row per check-up ID from the guidance
 * view, and fills that row's columns from a CTE over the guidance tables. It then runs one more
 * statement supplied by mmHgUtil. Table names and the year list are substituted into every SQL
 * text just before it runs. A separate query lists the years present in the view with their row
 * counts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Transactions;
using mm50simple;

namespace mm50PlgHgCopy
{
    internal class mmEngHgCopy
    {
        internal static void doCopy( mm団体 dn, List<int> yy )
        {
            // Maps each linkage-table column to the SQL expression that yields it. Each key serves
            // as both the CTE alias and the SET target, matched by name, so adding a column only
            // needs a new entry here. The expressions rely on the aliases hov, ho, ms初回, ms目標,
            // ms最終 and br defined in the update statement.
            var keyValues = new Dictionary<string, string>
            {
                { "保健指導_健診データ番号" , "ho.[健診ID]" },
                { "保健指導_支援レベル", "[階層化_結果コード]" },
                { "保健指導_指導区分",  "hov.[保健指導区分コード]" },
                { "保健指導_行動変容ステージ", "ms目標.[行動変容ステージ]" },
                { "保健指導_コース名", "(select max([コース名]) from[mm40_optHg_コース見出し] where[id] = ho.[指導コースID] )" },
                {
                    "保健指導_実施時点コード",
                    @"
                    case hov.[進捗状況]
                     when 1 then 4 -- その他（未利用）
	                 when 2 then 1 -- 開始時（利用済・ポイント未）
	                 when 3 then 1 -- 開始時（利用済・ポイント満）
	                 when 4 then 2 -- 評価時
                     when 9 then 3 -- 途中終了
	                 else 4
	                end"
                },
                { "保健指導_対象者", "1" },
                { "保健指導_初回_実施日", "hov.[初回面接]" },
                { "保健指導_初回_実施者", "(select max([種別]) from[mm40_optHg_実施者] hop where hop.[id] = hov.[初回実施者])" },
                { "保健指導_初回_実施者氏名", "(select max([氏名]) from[mm40_optHg_実施者] hop where hop.[id] = hov.[初回実施者])" },
                { "保健指導_初回_腹囲", "ms初回.[腹囲]" },
                { "保健指導_初回_体重", "ms初回.[体重]" },
                { "保健指導_初回_収縮期血圧", "ms初回.[収縮期血圧]" },
                { "保健指導_初回_拡張期血圧", "ms初回.[拡張期血圧]" },
                { "保健指導_目標_腹囲", "ms目標.[腹囲]" },
                { "保健指導_目標_体重", "ms目標.[体重]" },
                { "保健指導_目標_収縮期血圧", "ms目標.[収縮期血圧]" },
                { "保健指導_目標_拡張期血圧", "ms目標.[拡張期血圧]" },
                { "保健指導_評価_実施日", "hov.[最終評価]" },
                { "保健指導_評価_実施者", "(select max([種別]) from[mm40_optHg_実施者] hop where hop.[id] = hov.[最終実施者])" },
                { "保健指導_評価_実施者氏名", "(select max([氏名]) from[mm40_optHg_実施者] hop where hop.[id] = hov.[最終実施者])" },
                { "保健指導_評価_腹囲", "hov.[最終腹囲]" },
                { "保健指導_評価_体重", "hov.[最終体重]" },
                { "保健指導_評価_収縮期血圧", "hov.[最終収縮期血圧]" },
                { "保健指導_評価_拡張期血圧", "hov.[最終拡張期血圧]" },
                { "保健指導_評価_生活改善_食事", "ms最終.[生活改善_食事]" },
                { "保健指導_評価_生活改善_運動", "ms最終.[生活改善_運動]" },
                { "保健指導_評価_生活改善_喫煙", "ms最終.[生活改善_喫煙]" },
                { "保健指導_評価_確認回数", "ms最終.[確認回数]" },
                { "保健指導_中断日", "br.[中断日]" },
                { "保健指導_中断事由", "br.[中断事由]" },
                { "保健指導_初回_行動目標", "ms目標.[行動目標]" },
                { "保健指導_初回_行動計画", "ms目標.[行動計画]" },
                { "保健指導_初回_コメント", "ms初回.[コメント]" },
                { "保健指導_評価_コメント", "ms最終.[コメント]" }
            };
            // Chooses the rows by year through the check-up data table, not the guidance view, so
            // rows for those years go even when no guidance row remains.
            var sqlDelete =
@"
delete from
    {table_連携}
where 
    [保健指導_健診データ番号] in (
          select mm.[健診_健診データ番号] from {table_健診データ} mm where mm.[年度] in ({年度一覧})
    );
";
            // distinct gives each check-up ID a single row, which the later update matches on.
            string insertStmt = 
@"
insert into 
    {table_連携}
    ([保健指導_健診データ番号])
select distinct [健診ID] from {table_保健指導一覧_v} where [健診年度] in ({年度一覧});
";
            // ms初回 is the detail row with 種別 1 and a date, and ms目標 hangs off it. ms最終 is a dated
            // detail row with 種別 4 or 5. All joins are outer, so missing details leave those
            // columns NULL.
            var updateStmt =
@"
with
mmHo as
(
select
    {update_vals}
from
    {table_保健指導一覧_v} hov
left outer join {table_保健指導} ho on hov.[SYS_ID] = ho.[ID]
left outer join {table_保健指導明細} ms初回 on hov.[SYS_ID] = ms初回.[保健指導ID] and ms初回.[種別] = 1 and ms初回.[実施日] is not NULL
left outer join {table_保健指導目標} ms目標 on ms初回.[ID] = ms目標.[保健指導明細ID]
left outer join {table_保健指導明細} ms最終 on hov.[SYS_ID] = ms最終.[保健指導ID] and ms最終.[種別] in (4,5) and ms最終.[実施日] is not NULL
left outer join {table_保健指導途中終了} br on hov.[SYS_ID] = br.[保健指導ID]
--left outer join {table_共通} mm on hov.[健診ID] = mm.[健診_健診データ番号]
where
    hov.[健診年度]  in ({年度一覧})
)

update
    {table_連携}
set
    {update_cols}
from
    {table_連携} 
inner join
    mmHo
on 
    {table_連携}.[保健指導_健診データ番号] = mmHo.[保健指導_健診データ番号];
";
            // For the key 保健指導_対象者 this yields "[保健指導_対象者] = mmHo.[保健指導_対象者]", and the next line
            // yields "1 as [保健指導_対象者]".
            string sqlUpdateCols = string.Join( "," + Environment.NewLine, keyValues.Keys.Select( s => string.Format( "[{0}] = mmHo.[{1}]", s, s )).ToArray());
            string sqlUpdateVals = string.Join( "," + Environment.NewLine, keyValues.Select(kv => string.Format( "{0} as [{1}]", kv.Value, kv.Key)).ToArray() );
            // These two markers must be filled here because replaceSqlPlaceholders only knows the
            // table and year markers, which stay in the text until execution.
            updateStmt = updateStmt.Replace( "{update_vals}", sqlUpdateVals )
                .Replace( "{update_cols}", sqlUpdateCols );

            // The order matters: the delete prevents duplicate rows before the insert, and the
            // update only reaches rows the insert has created.
            var sqls = new List<string>
            {
                sqlDelete,
                insertStmt,
                updateStmt,
                mmHgUtil.sqlUpdate昨年度実施( dn )
            };

            // If any statement throws, Complete is skipped and the scope rolls back all the
            // statements that already ran.
            using (var txn = new TransactionScope(TransactionScopeOption.Required, TimeSpan.FromMinutes(20.0d)))
            {
                using (var con = mm40Database.zzzSqlConnection())
                {
                    con.Open();
                    foreach (string s in sqls)
                    {
                        string sql = replaceSqlPlaceholders(s, dn, yy);
                        var cmd = new SqlCommand(sql, con);
                        // 1200 seconds equals the 20-minute transaction timeout.
                        cmd.CommandTimeout = 1200;
                        cmd.ExecuteNonQuery();
                    }
                    con.Close();
                }

                txn.Complete();
            }
        }

        /// <summary>
        /// Turns the years into a comma list, so [2022, 2023] becomes "2022,2023" inside each in
        /// (...) clause.
        /// </summary>
        private static string replaceSqlPlaceholders( string sqlCommand, mm団体 dn, List<int> yy)
        {
            return sqlCommand
                .Replace("{table_健診データ}", dn.Tables.sql健診データ)
                .Replace("{table_保健指導一覧_v}", mm50TableNamesXXX.sql保健指導一覧_v(dn.Tables保健指導))
                .Replace("{table_保健指導}", dn.Tables保健指導.sql保健指導)
                .Replace("{table_保健指導明細}", dn.Tables保健指導.sql保健指導明細)
                .Replace("{table_保健指導目標}", mm50TableNamesXXX.sql保健指導目標( dn.Tables保健指導 ))
                .Replace("{table_保健指導途中終了}", dn.Tables保健指導.sql保健指導途中終了)
                .Replace("{table_連携}", dn.Tables.sql保健指導連携データ)
                .Replace("{年度一覧}", string.Join(",", yy.Select(y => y.ToString()).ToArray()));
        }
        /// <summary>
        /// Groups the guidance view by check-up year and returns each year with its row count,
        /// newest year first.
        /// </summary>
        internal static DataTable get保健指導年度( mm団体 dn)
        {
            string stmt = 
@"
select 
    [健診年度] as [年度], count(*) [件数]
from
    {table_保健指導一覧_v}
group by [健診年度]
order by  [健診年度] desc
";

            stmt = stmt.Replace("{table_保健指導一覧_v}", mm50TableNamesXXX.sql保健指導一覧_v(dn.Tables保健指導));
            return mm40Database.doSqlQuery( stmt );
        }
    }
}
