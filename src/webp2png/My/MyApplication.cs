/*
 * Starts the program through the Visual Basic application framework with Form1 as its main window.
 * Main sets the text rendering default and hands control to MyProject.Application.Run, and the
 * constructor sets the framework options. The framework then calls OnCreateMainForm to get the
 * form it shows.
 */
namespace webp2png.My
{
  // ロジックは Application.myapp で処理されます。
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "11.0.0.0")]
  [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
  class MyApplication : global::Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
  {
    [global::System.Diagnostics.DebuggerHiddenAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.NoOptimization | global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [global::System.STAThreadAttribute()]
    internal static void Main(string[] Args)
    {
      // This must run before any window is created, which is why it comes before Run.
      global::System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(global::Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase.UseCompatibleTextRendering);
      MyProject.Application.Run(Args);
    }

    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public MyApplication() : 
        base(global::Microsoft.VisualBasic.ApplicationServices.AuthenticationMode.Windows)
    {
      // Each launch starts a separate process and window.
      this.IsSingleInstance = false;
      this.EnableVisualStyles = true;
      this.SaveMySettingsOnExit = true;
      // Closing Form1 ends the application.
      this.ShutdownStyle = global::Microsoft.VisualBasic.ApplicationServices.ShutdownMode.AfterMainFormCloses;
    }

    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    protected override void OnCreateMainForm()
    {
      this.MainForm = MyProject.Forms.Form1;
    }
  }
}
