/*
 * Caches system-health values keyed by SysHealthInfoType, each with an expiry timestamp, and fills
 * misses from delegates registered per info type. GetCachedData first reads the cache, and on a
 * miss or an expired entry calls the registered local source and stores any non-null result with a
 * fresh 15-second expiry. Sources and cached values live in separate dictionaries guarded by
 * separate locks, and the value and expiry dictionaries are always written together under one
 * lock. Constructing the instance also adds a console command that prints both the sources and the
 * cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.SystemHealthMonitor
{
    /// <summary>
    ///     This class will cache the values returned for each of the priroraSystemHealthMonitor requested info types under certain
    ///     circumstances.
    /// </summary>
    public class DataCache : Singleton< DataCache >
    {
        #region Init & Shutdown

        /// <summary>
        /// Building the instance adds the debug command to the interpreter, so the command exists
        /// as soon as the cache does.
        /// </summary>
        public DataCache()
        {
            RegisterConsoleCommands();
        }

        #endregion Init & Shutdown

        #region Public Functions

        /// <summary>
        /// Returns a fresh cached value if one exists, otherwise asks the local source and caches
        /// that answer. When no source is registered, null is returned and nothing is cached, so
        /// the next call tries the source again. Error data from a source is cached like any other
        /// value and is served until it expires.
        /// </summary>
        public SysHealthDataType GetCachedData( SysHealthInfoType dataRequest )
        {
            SysHealthDataType item = TryGetCachedData( dataRequest );

            if( item == null )
            {
                item = GetLocalData( dataRequest );
                if( item != null )
                {
                    m_trace.TraceEvent( TraceEventType.Verbose, "Got local data for {0}", dataRequest );

                    UpdateDataCache( dataRequest, item );
                }
            }

            return item;
        }

        /// <summary>
        /// The first registration for a type wins; a second one for the same type leaves the
        /// existing delegate in place and reports through PriroraAssert.Fail.
        /// </summary>
        public void RegisterLocalDataSource( SysHealthInfoType dataRequest, GetDataDelegate localDataSource )
        {
            lock( m_localSourcesLock )
            {
                if( !m_localSources.ContainsKey( dataRequest ) )
                {
                    m_localSources.Add( dataRequest, localDataSource );
                    m_trace.TraceEvent( TraceEventType.Verbose, $"Registered local data source for { dataRequest }" );
                    return;
                }

                PriroraAssert.Fail( $"Existing LocalDataSource found when registering LocalDataSource for { dataRequest }" );
            }
        }

        #endregion Public Functions

        #region private methods

        /// <summary>
        /// Adds a ShowCache command under the DataCache level, creating that level if the
        /// interpreter does not have it yet.
        /// </summary>
        private void RegisterConsoleCommands()
        {
            Interp interp = Singleton< Interp >.Instance;
            CmdLevel                   rootLevel               = interp.FindOrAddLevel( m_debugLevelName );
            Cmd                        displayDataCacheCommand = new Cmd( m_debugCommandName, m_debugCommandHelp, DisplayDataCacheContents );

            rootLevel.AddCmd( displayDataCacheCommand );
        }

        /// <summary>
        /// Calls every registered source and times each call, so running the command fetches live
        /// data; those results are only printed and never written to the cache.
        /// </summary>
        private void DisplayDataCacheContents()
        {
            Console.WriteLine( "Data Cache contents" );
            Console.WriteLine( "Local Data Sources:" );

            lock( m_localSourcesLock )
            {
                foreach( KeyValuePair< SysHealthInfoType, GetDataDelegate > kvp in m_localSources )
                {
                    // Stopwatch timestamps are converted to milliseconds by the helper, so the
                    // printed duration does not depend on the Stopwatch frequency.
                    long startTime = Stopwatch.GetTimestamp();
                    SysHealthDataType returnedData = kvp.Value();
                    float duration = StopwatchHelperFunctions.TimestampTicksToMilliseconds( Stopwatch.GetTimestamp() - startTime );

                    Console.WriteLine( $" item {kvp.Key} took {duration}ms to retrieve : {returnedData}" );
                }
            }

            Console.WriteLine( "Cached Data:" );

            // A single timestamp taken before the loop lets all entries be judged against the same
            // moment; expired entries are still listed, only marked as expired.
            long currentTime = Stopwatch.GetTimestamp();
            lock( m_cacheLock )
            {
                foreach( KeyValuePair< SysHealthInfoType, SysHealthDataType > kvp in m_cachedValues )
                {
                    long expirationTime;
                    PriroraAssert.Assert( m_cachedValuesExpiration.TryGetValue( kvp.Key, out expirationTime ), "If there is a cached value, there should be a timestamp" );
                    string expiredString = currentTime > expirationTime ? "Expired" : "valid";

                    Console.WriteLine( $" item {kvp.Key} is {kvp.Value}, expiry status: {expiredString}" );
                }
            }
        }

        /// <summary>
        /// The delegate runs while m_localSourcesLock is held, so concurrent lookups and
        /// registrations wait until the source returns.
        /// </summary>
        private SysHealthDataType GetLocalData( SysHealthInfoType infoType )
        {
            lock( m_localSourcesLock )
            {
                if( m_localSources.TryGetValue( infoType, out GetDataDelegate getLocalData ) )
                {
                    return getLocalData();
                }

                m_trace.TraceEvent( TraceEventType.Verbose, 0, "No entry for {0} in local datacache.", infoType );

                return null;
            }
        }

        /// <summary>
        /// Returns null both for a missing entry and for an expired one, which makes GetCachedData
        /// treat the two alike and refetch.
        /// </summary>
        private SysHealthDataType TryGetCachedData( SysHealthInfoType infoType )
        {
            lock( m_cacheLock )
            {
                if( !m_cachedValues.TryGetValue( infoType, out SysHealthDataType cachedValue ) )
                {
                    // The requested SysHealthInfoType isn't in the cache.
                    return null;
                }

                PriroraAssert.Assert( m_cachedValuesExpiration.TryGetValue( infoType, out long expirationTime ), "If there is a cached value, there should be a timestamp" );

                // For example, a value stored at timestamp T expires at T plus 15 seconds of
                // ticks; a read one tick later logs the timeout and returns null.
                if( Stopwatch.GetTimestamp() > expirationTime )
                {
                    m_trace.TraceEvent( TraceEventType.Information, 0, $"Cached value for { infoType } was { cachedValue } but has exceeded cache timeout." );
                    return null;
                }

                m_trace.TraceEvent( TraceEventType.Verbose, 0, "Retrieved cached value {0} for request {1} within expiry timestamp.", cachedValue, infoType );
                return cachedValue;
            }
        }

        /// <summary>
        /// Public so callers can push values directly; any existing entry for the type is
        /// overwritten and its expiry restarted from now.
        /// </summary>
        public void UpdateDataCache( SysHealthInfoType requestType, SysHealthDataType priroraData )
        {
            if( priroraData is SysHealthErrorData errorData )
            {
                m_trace.TraceEvent( TraceEventType.Verbose, 0, "Updating DataCache with an an error value '{0}' for cache for {1}.", errorData.ErrorString, requestType );
            }

            lock( m_cacheLock )
            {
                m_cachedValues[ requestType ] = priroraData;
                m_cachedValuesExpiration[ requestType ] = Stopwatch.GetTimestamp() + m_cacheExpiryDuration;
            }

            m_trace.TraceEvent( TraceEventType.Verbose, 0, "Updating DataCache value {0} to cache for {1}.", priroraData, requestType );
        }

        #endregion Private Methods

        #region Private Data

        /// <summary>
        /// Signature of a local source: takes nothing and returns the current value, or null when
        /// it has none.
        /// </summary>
        public delegate SysHealthDataType GetDataDelegate();

        private readonly Dictionary< SysHealthInfoType, GetDataDelegate > m_localSources = new Dictionary< SysHealthInfoType, GetDataDelegate >();
        private readonly object m_localSourcesLock = new object();

        private readonly Dictionary< SysHealthInfoType, SysHealthDataType > m_cachedValues = new Dictionary< SysHealthInfoType, SysHealthDataType >();
        private readonly Dictionary< SysHealthInfoType, long >             m_cachedValuesExpiration = new Dictionary< SysHealthInfoType, long >();
        private readonly object                                                       m_cacheLock = new object();

        /// <summary>
        /// Cache lifetime of 15 000 ms, held in Stopwatch ticks so it can be added straight to
        /// Stopwatch.GetTimestamp values.
        /// </summary>
        private static long m_cacheExpiryDuration = StopwatchHelperFunctions.MillisecondsToTimestampTicks( 15 * 1000 );

        private static readonly SeverityTraceSource m_trace = new SeverityTraceSource( "DataCache", SourceLevels.Warning );

        #endregion Private Data

        #region debug functionality

        private const string m_debugLevelName           = "DataCache";
        private const string m_debugCommandName         = "ShowCache";
        private const string m_debugCommandHelp         = "Shows stats about touch handling.";

        #endregion debug functionality
    }
}
