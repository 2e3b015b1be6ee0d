using System.Windows;
using System.Windows.Threading;
using PRIRORA.UtilsLib;

namespace PRIRORA.GUIUtils.DispatcherUtils
{
    /// <summary>A singleton class to create local dispatchers for the libraries to work with.</summary>
    public class LocalDispatchers
    {
		/// <summary>Returns the dispatcher of the main window of the application.</summary>
		public Dispatcher MainDispatcher
        {
			get { PriroraAssert.Assert( mMainDispatcher != null ); return mMainDispatcher; }
		}

		/// <summary>Returns the dispatcher of meters updating the get meters messages</summary>
		public Dispatcher MetersDispatcher
        {
			get { PriroraAssert.Assert( mMetersDispatcher != null ); return mMetersDispatcher; }
        }

		/// <summary>Returns the dispatcher for alternative UI's</summary>
		public Dispatcher AlternativeDispatcher
        {
			get { PriroraAssert.Assert( mAlternativeDispatcher != null ); return mAlternativeDispatcher; }
        }

		public static LocalDispatchers Instance {
			get
            {
                PriroraAssert.Assert( sInstance != null, "LocalDispatchers.Instance called but no LocalDispatchers has been created" );
                return sInstance;
            }
		}
		/// <summary>Applications should only call this method.</summary>
		public static void Init() {
			PriroraAssert.Assert( sInstance == null, "LocalDispatchers: Attempt to create more than one instance.");
			sInstance = new LocalDispatchers();
		}

		private LocalDispatchers()
		{
			// Make sure we didn't already  create an instance.
			PriroraAssert.Assert( mMainDispatcher == null, "Attempt to call LocalDispatchers.Init() more than once!" );

			mMainDispatcher = Application.Current.Dispatcher;
			
			// Each creator starts its own STA thread and waits for it, so Init blocks until both
			// threads are running.
			mMetersDispatcher = new LocalDispatcherCreator("Meters Dispatcher").TheDispatcher;
			mAlternativeDispatcher = new LocalDispatcherCreator("Alternative UI Dispatcher").TheDispatcher;			
		}

		private readonly Dispatcher mMainDispatcher;
		private readonly Dispatcher mMetersDispatcher;
		private readonly Dispatcher mAlternativeDispatcher;
        private static LocalDispatchers sInstance;
    }
}
