// Stand-in for the host application's SDK (mm50simple): only the members the plug-in calls,
// written from its callers. Table names are per organisation, "mm50_d" + zero-padded id.
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace mm50simple
{
    public abstract class mmPluginBase
    {
        public abstract void doInit();
        public abstract void doShow(mmPluginParameter pa);
    }

    public class mmPluginParameter
    {
        public DateTime 健診年度 { get; set; }
        public object 親フォーム { get; set; }
        public mm団体 団体 { get; set; }
    }

    public class mm団体
    {
        public mm団体(int id)
        {
            this.id = id;
            Tables = new mmTables(this);
            Tables保健指導 = new mmTables保健指導(this);
        }
        public int id { get; }
        public mmTables Tables { get; }
        public mmTables保健指導 Tables保健指導 { get; }
        internal string tableName(string name) { return $"mm50_d{id:000}_{name}"; }
    }

    public class mmTables
    {
        private readonly mm団体 dn;
        internal mmTables(mm団体 dn) { this.dn = dn; }
        public string sql健診データ { get { return dn.tableName("健診データ"); } }
        public string sql判定結果 { get { return dn.tableName("判定結果"); } }
        public string sql保健指導連携データ { get { return dn.tableName("保健指導連携データ"); } }
    }

    public class mmTables保健指導
    {
        internal readonly mm団体 dn;
        internal mmTables保健指導(mm団体 dn) { this.dn = dn; }
        public string sql保健指導 { get { return dn.tableName("保健指導"); } }
        public string sql保健指導明細 { get { return dn.tableName("保健指導明細"); } }
        public string sql保健指導途中終了 { get { return dn.tableName("保健指導途中終了"); } }
    }

    public static class mm50TableNamesXXX
    {
        public static string sql保健指導一覧_v(mmTables保健指導 t) { return t.dn.tableName("保健指導一覧_v"); }
        public static string sql保健指導目標(mmTables保健指導 t) { return t.dn.tableName("保健指導目標"); }
    }

    public static class mm40Database
    {
        // The connection string is the host's setting "mm50" (App.config).
        public static SqlConnection zzzSqlConnection()
        {
            return new SqlConnection(ConfigurationManager.ConnectionStrings["mm50"].ConnectionString);
        }

        public static DataTable doSqlQuery(string sql)
        {
            var dt = new DataTable();
            using (var con = zzzSqlConnection())
            {
                new SqlDataAdapter(sql, con).Fill(dt);
            }
            return dt;
        }
    }
}

namespace Norrevo.Multimarker.Utils
{
    public static class mm50DllUtils
    {
        // The calling plug-in assembly's title and version, as the host shows them.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string myAppTitle()
        {
            return Assembly.GetCallingAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string myAppVersion()
        {
            return Assembly.GetCallingAssembly().GetName().Version.ToString();
        }
    }
}
