/*
 * Keeps one lazily built, shared instance each of the environment, runtime, domain handler, ConMon
 * client config, ConMon client, browser and device set. Each public getter calls a matching Create
 * method, which takes that object's own lock and builds it only while the field is null. A build
 * failure is logged, not thrown, so a getter can return null, and the next call tries again. Every
 * object after the environment is obtained from the DanteRuntime getter, so the first read of any
 * of them builds the environment and runtime first. The Destroy methods dispose the object and
 * null the field under the same lock, so a later read rebuilds it.
 */
using System;
using System.Diagnostics;
using DanteFacade;
using PRIRORA.Severity;

using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Domains;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.DanteDotNet.Routing;

namespace PRIRORA.DanteDotNet
{
    public static class DanteAPI
    {
        /// <summary>
        /// Serves as the trace source name and is also passed to the runtime when it creates the
        /// ConMon config and ConMon manager clients.
        /// </summary>
        private const string ApiName = "DanteAPI";
        
        private static readonly SeverityTraceSource traceSource = 
            new SeverityTraceSource(ApiName, SourceLevels.Information);

        /// <summary>
        /// Each cached field below is paired with its own lock and is written only inside that
        /// lock; getters and the Exists properties read it without locking.
        /// </summary>
        private static DapiEnvironment dapiEnvironment;
        private static readonly object environmentLock = new object();
        
        private static DanteRuntime danteRuntime;
        private static readonly object runtimeLock = new object();
        
        private static DomainHandler domainHandler;
        private static readonly object domainHandlerLock = new object();
        
        private static ClientConfig conMonClientConfig;
        private static readonly object conMonClientConfigLock = new object();
        
        private static Client conMonClient;
        private static readonly object conMonClientLock = new object();
        
        private static Browser browser;
        /// <summary>
        /// Created at type load and never replaced, so callers can change settings through
        /// BrowserConfig before the first Browser read; CreateBrowser hands this same object to the
        /// runtime.
        /// </summary>
        private static readonly BrowserConfig browserConfig = new BrowserConfig();
        private static readonly object browserLock = new object();
        
        private static Devices devices;
        private static readonly object devicesLock = new object();
        
        /// <summary>
        /// Returns null if the environment constructor threw.
        /// </summary>
        public static DapiEnvironment DapiEnvironment
        {
            get
            {
                CreateEnvironment();
                return dapiEnvironment;
            }
        }

        /// <summary>
        /// Returns a runtime whose Start has completed, or null if building or starting it failed.
        /// </summary>
        public static DanteRuntime DanteRuntime
        {
            get
            {
                BuildDanteRuntime();
                return danteRuntime;
            }
        }

        public static DomainHandler DomainHandler
        {
            get
            {
                CreateDomainHandler();
                return domainHandler;
            }
        }
        
        /// <summary>
        /// Unlike the other members this is not cached: each call asks the runtime for a new
        /// client, building the environment and runtime first if needed.
        /// </summary>
        public static ConMonManagerClient CreateConMonManagerClientInstance()
        {
            return DanteRuntime.CreateConMonManagerClient(ApiName);
        }
        
        public static ClientConfig ConMonClientConfig
        {
            get
            {
                CreateConMonClientConfig();
                return conMonClientConfig;
            }
        }

        /// <summary>
        /// Reads the field directly, so it reports whether the client exists without creating it.
        /// </summary>
        public static bool ConMonClientExists => conMonClient != null;
        public static Client ConMonClient
        {
            get
            {
                CreateConMonClient();
                return conMonClient;
            }
        }

        /// <summary>
        /// The first call builds the whole chain (environment, runtime, config, client) before
        /// sending the request; failures are handled in ClientAutoConnectRequestCallback.
        /// </summary>
        public static void StartConMonClient()
        {
            ConMonClient.RequestEnableClientAutoConnect(new BlankRequest {Callback = ClientAutoConnectRequestCallback}, false);
        }
        
        public static NetworkInterfaceManager NetworkInterfaceManager => NetworkInterfaceManager.Instance;

        public static BrowserConfig BrowserConfig => browserConfig;

        public static bool BrowserExists => browser != null;
        public static Browser Browser
        {
            get
            {
                CreateBrowser();
                return browser;
            }
        }

        /// <summary>
        /// Reading Browser creates the browser on first use; the interface list comes from the
        /// NetworkInterfaceManager singleton.
        /// </summary>
        public static void StartBrowsing()
        {
            Browser.Start(NetworkInterfaceManager.NetworkInterfaceIndices);
        }

        public static void StopBrowsing()
        {
            // The check matters because reading Browser would otherwise create a browser only to
            // stop it.
            if (BrowserExists)
            {
                Browser.Stop();
            }
        }

        public static bool DevicesExists => devices != null;
        public static Devices Devices
        {
            get
            {
                CreateDevices();
                return devices;
            }
        }

        public static void Shutdown()
        {
        }

        private static void CreateEnvironment()
        {
            lock (environmentLock)
            {
                // The null check inside the lock lets only the first caller construct; after a
                // failure the field stays null and the next call retries.
                if (dapiEnvironment == null)
                {
                    try
                    {
                        traceSource.TraceInformation("Creating DAPI environment");
                        dapiEnvironment = new DapiEnvironment();
                    }
                    catch (Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to create DAPI environment with {0}", ex);
                    }
                }
            }
        }

        private static void DestroyEnvironment()
        {
            lock (environmentLock)
            {
                // Does nothing when the field is already null, so repeated calls are harmless.
                if (dapiEnvironment != null)
                {
                    dapiEnvironment.Dispose();
                    dapiEnvironment = null;

                    traceSource.TraceInformation("Destroyed DAPI environment");
                }
            }
        }

        /// <summary>
        /// The environment is created before taking runtimeLock, so this lock is never held while
        /// the environment lock is taken. If Start throws, danteRuntime stays null, and later
        /// calls will retry.
        /// </summary>
        private static void BuildDanteRuntime()
        {
            CreateEnvironment();
            
            lock (runtimeLock)
            {
                if (danteRuntime == null)
                {
                    try
                    {
                        traceSource.TraceInformation("Creating Dante runtime");
                        // The DapiEnvironment getter calls CreateEnvironment again, taking
                        // environmentLock while runtimeLock is held; normally it just finds the
                        // field already set.
                        var runtime = new DanteRuntime(DapiEnvironment);
                        runtime.Start();
                        danteRuntime = runtime;
                    }
                    catch (Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to create Dante runtime with {0}", ex);
                    }
                }
            }
        }

        private static bool StopDanteRuntime()
        {
            lock (runtimeLock)
            {
                if (danteRuntime != null)
                {
                    // The field is cleared even when Stop returns false; that result goes back to
                    // the caller.
                    var success = danteRuntime.Stop();
                    danteRuntime = null;

                    traceSource.TraceInformation("Destroyed Dante runtime");
                    return success;
                }
            }

            // Having no runtime to stop counts as success.
            return true;
        }

        private static void CreateDomainHandler()
        {
            CreateEnvironment();
            BuildDanteRuntime();

            // Inside this lock the DanteRuntime getter takes runtimeLock and, through it,
            // environmentLock, so nested locks follow the order: component lock, then runtime,
            // then environment.
            lock (domainHandlerLock)
            {
                if (domainHandler == null)
                {
                    try
                    {
                        // If the runtime could not be built, the getter returns null; the call on
                        // it then throws, the exception is logged below, and domainHandler stays
                        // null.
                        domainHandler = DanteRuntime.CreateDomainHandler();
                    }
                    catch (Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to create domain handler with {0}", ex);
                    }
                }
            }
        }

        private static void DestroyDomainHandler()
        {
            lock (domainHandlerLock)
            {
                if (domainHandler != null)
                {
                    domainHandler.Dispose();
                    domainHandler = null;
                }
            }
        }

        /// <summary>
        /// This method does not build the environment or runtime beforehand; the DanteRuntime
        /// getter inside the lock does that.
        /// </summary>
        private static void CreateConMonClientConfig()
        {
            lock (conMonClientConfigLock)
            {
                if (conMonClientConfig == null)
                {
                    try
                    {
                        // Each config gets a new DevicesStatusUpdateHandler sharing this class's
                        // trace source, plus the VendorMessageHandlerCollection singleton.
                        conMonClientConfig = DanteRuntime.CreateConMonClientConfig(ApiName, VendorMessageHandlerCollection.Instance, new DevicesStatusUpdateHandler(traceSource));
                    }
                    catch (Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to create ConMon client config with {0}", ex);
                    }
                }
            }
        }
        
        private static void DestroyConMonClientConfig()
        {
            lock (conMonClientConfigLock)
            {
                if (conMonClientConfig != null)
                {
                    conMonClientConfig.Dispose();
                    conMonClientConfig = null;
                }
            }
        }
        
        private static void CreateConMonClient()
        {
            CreateEnvironment();
            BuildDanteRuntime();
            CreateConMonClientConfig();

            lock (conMonClientLock)
            {
                if (conMonClient == null)
                {
                    try
                    {
                        // The ConMonClientConfig getter takes conMonClientConfigLock inside this
                        // lock; if the config failed to build it returns null, and that null is
                        // what the runtime receives.
                        conMonClient = DanteRuntime.CreateConMonClient(ConMonClientConfig);
                    }
                    catch (Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to create ConMon client with {0}", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing on success. A failed request is reset and resubmitted with the second
        /// argument set to true while its ResponseCount is below 10: a failure with ResponseCount 3
        /// is resent, while one with 10 is only logged. It uses the conMonClient field directly, so
        /// a retry never builds a new client.
        /// </summary>
        private static void ClientAutoConnectRequestCallback(DanteFacade.Request request)
        {
            if (!request.WasSuccessful)
            {
                if (request.ResponseCount < 10)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "EnableClientAutoConnectRequestCallback: request failed ({0}), resubmitting ({1})", request.Result, request.ResponseCount);
                    request.ResetForResubmission();
                    // The request came from StartConMonClient as a BlankRequest, so the cast gives
                    // back that same request.
                    conMonClient.RequestEnableClientAutoConnect(request as BlankRequest, true);
                }
                else
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "EnableClientAutoConnectRequestCallback: request failed ({0}), not resubmitting ({1})", request.Result, request.ResponseCount);
                }
            }
        }

        private static void DestroyConMonClient()
        {
            lock (conMonClientLock)
            {
                if (conMonClient != null)
                {
                    conMonClient.Dispose();
                    conMonClient = null;
                }
            }
        }
        
        private static void CreateBrowser()
        {
            CreateEnvironment();
            BuildDanteRuntime();

            lock (browserLock)
            {
                if (browser == null)
                {
                    try
                    {
                        browser = DanteRuntime.CreateBrowser(BrowserConfig);
                    }
                    catch (Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to create browser with {0}", ex);
                    }
                }
            }
        }

        private static void DestroyBrowser()
        {
            lock (browserLock)
            {
                if (browser != null)
                {
                    // StopBrowsing re-enters browserLock through the Browser getter; Monitor locks
                    // are reentrant on the same thread, so this does not deadlock, and the browser
                    // is stopped before it is disposed.
                    StopBrowsing();
                    browser.Dispose();
                    browser = null;
                }
            }
        }

        private static void CreateDevices()
        {
            CreateEnvironment();
            BuildDanteRuntime();
            
            lock (devicesLock)
            {
                if (devices == null)
                {
                    try
                    {
                        // As with the other objects, a null runtime or a throwing factory leaves
                        // devices null, and the next read retries.
                        devices = DanteRuntime.CreateDevices();
                    }
                    catch (Exception ex)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to create devices with {0}", ex);
                    }
                }
            }
        }

        private static void DestroyDevices()
        {
            lock (devicesLock)
            {
                if (devices != null)
                {
                    // Dispose runs before the field is cleared, all inside the lock, so no other
                    // thread can pick up a disposed instance through CreateDevices.
                    devices.Dispose();
                    devices = null;
                }
            }
        }
    }
}
