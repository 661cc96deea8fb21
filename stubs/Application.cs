// Stand-in for Silverlight's System.Windows.Application and its Host (the Silverlight runtime, a host that does not
// run here). Whoever plays the runtime creates it with the app's origin URI and whether it runs out of browser; it
// becomes Application.Current. Nothing else.
using System;
using System.Windows.Interop;

namespace System.Windows
{
    public class Application
    {
        private static Application m_Current = null;
        private bool m_IsRunningOutOfBrowser = false;
        private SilverlightHost m_Host = null;

        public Application(Uri source, bool isRunningOutOfBrowser)
        {
            m_Host = new SilverlightHost(source);
            m_IsRunningOutOfBrowser = isRunningOutOfBrowser;
            m_Current = this;
        }

        public static Application Current
        {
            get
            {
                return m_Current;
            }
        }

        public bool IsRunningOutOfBrowser
        {
            get
            {
                return m_IsRunningOutOfBrowser;
            }
        }

        public SilverlightHost Host
        {
            get
            {
                return m_Host;
            }
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        private Uri m_Source = null;

        public SilverlightHost(Uri source)
        {
            m_Source = source;
        }

        public Uri Source
        {
            get
            {
                return m_Source;
            }
        }
    }
}
