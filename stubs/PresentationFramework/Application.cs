// Stand-in for WPF's System.Windows.Application (PresentationFramework), which Mono has not. As in WPF, the application
// a program creates becomes Application.Current, and its Dispatcher is the one of the thread that created it.
using System.Windows.Threading;

namespace System.Windows
{
    public class Application : DispatcherObject
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
    }
}
