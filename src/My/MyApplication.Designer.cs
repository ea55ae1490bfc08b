namespace Madelbrot.My {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    [GeneratedCodeAttribute("MyTemplate", "10.0.0.0")]
    internal class MyApplication : Microsoft.VisualBasic.ApplicationServices.ConsoleApplicationBase {
        [DebuggerNonUserCodeAttribute()]
        public MyApplication() {
        }
    }
}
