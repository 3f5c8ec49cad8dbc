/*
 * Startup path for the WPF application: it keeps the command-line arguments for the main window,
 * creates the settings INI accessor, then opens the main window.
 */
namespace ZalneRel.CSVerter
{
    using System;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        public static string[] CommandLineArgs { get; private set; }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Left null when no arguments are given; the main window imports files only when this
            // is non-null.
            if (e.Args.Length > 0)
            {
                CommandLineArgs = e.Args;
            }

            // Runs before the window is created, so the INI accessor is already set before any
            // window code runs.
            this.AppInitialize();

            var w = new Views.MainWindow();
            w.Show();
        }

        private void AppInitialize()
        {
            Models.AppStaticData.IniFile = new Models.IniFile(AppDomain.CurrentDomain.BaseDirectory + @"./CSVerter.ini");
        }

        [STAThread]
        public static void Main()
        {
            var app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
