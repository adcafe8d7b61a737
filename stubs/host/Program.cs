// Stand-in for the host application: its main window opens the plug-in as the host does.
// Usage: host.exe <organisation id> <checkup year>
using System;
using System.Windows.Forms;
using mm50simple;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var plugin = new mm50PlgHgCopy.mmPlugin();
        var main = new Form { Text = $"{plugin.タイトル} {plugin.Version} - {plugin.説明}", Width = 800, Height = 600 };
        var pa = new mmPluginParameter
        {
            団体 = new mm団体(int.Parse(args[0])),
            健診年度 = new DateTime(int.Parse(args[1]), 4, 1),
            親フォーム = main
        };
        main.Shown += (s, e) => { plugin.doInit(); plugin.doShow(pa); };
        Application.Run(main);
    }
}
