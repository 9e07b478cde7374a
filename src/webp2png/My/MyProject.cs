namespace webp2png.My
{
  // The My objects that MyApplication reads: the application itself and the forms' default
  // instances.
  internal static class MyProject
  {
    private static global::webp2png.My.MyApplication m_Application;

    /// <summary>The one instance of the application.</summary>
    internal static global::webp2png.My.MyApplication Application
    {
      get { return m_Application ??= new global::webp2png.My.MyApplication(); }
    }

    internal static readonly MyForms Forms = new MyForms();

    internal sealed class MyForms
    {
      private global::webp2png.Form1 m_Form1;

      /// <summary>Form1's default instance; a new one when there is none or the last was disposed.</summary>
      public global::webp2png.Form1 Form1
      {
        get
        {
          if (m_Form1 is null || m_Form1.IsDisposed)
            m_Form1 = new global::webp2png.Form1();
          return m_Form1;
        }
      }
    }
  }
}
