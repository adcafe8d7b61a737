/*
 * Builds SQL text that, for one group, copies each linked record's last-year 保健指導_実施時点コード into the
 * 判定 table, matching rows through the previous-year view's this-year and last-year data numbers.
 */
using System;

namespace mm50PlgHgCopy
{
    internal static class mmHgUtil
    {
        internal static string sqlUpdate昨年度実施(mm50simple.mm団体 dn)
        {
            // The left outer join leaves the code NULL when no linkage row matches, so matched 判定
            // rows are then set to NULL; 判定 rows absent from the view are left untouched.
            string sql =
            @"
with
mm昨年度実施一覧 as 
(
    select
        yy.[今年度_健診データ番号] as [健診データ番号],
        rn.[保健指導_実施時点コード]
    from 
     {table_前年度} yy
    left outer join
     {table_連携} [rn]
    on
     yy.[昨年度_健診データ番号] = rn.[保健指導_健診データ番号]
)
UPDATE
    {table_判定}
SET
    [昨年度_保健指導_実施時点コード] = py.[保健指導_実施時点コード]
from
    [mm昨年度実施一覧] py
where
    [判定結果_健診データ番号] = py.[健診データ番号]
";
            // Placeholders are filled by plain text replacement, and the view name pads the group
            // id to three digits, so id 7 gives mm50_d007_前年度_v.
            return sql
                .Replace("{table_判定}", dn.Tables.sql判定結果)
                .Replace("{table_連携}", dn.Tables.sql保健指導連携データ)
                .Replace("{table_前年度}", $"mm50_d{dn.id:000}_前年度_v");
        }
    }
}
