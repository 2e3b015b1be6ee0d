/*
 * Drives the quartus_pgm.exe command-line programmer, at a fixed path, to list USB-Blaster cables,
 * find the devices on each cable and write firmware files. ReadUsbBlasterInfo calls
 * ReadCableNames, then ReadCableDevices for each cable, and each of these runs the programmer and
 * parses its text output line by line. The Set methods send a single message over a Connection,
 * and each then sleeps two seconds. All members are static, and the instance constructor sets no
 * state.
 */
using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
    internal sealed class UsbBlasterDriver
    {
        /// <summary>
        /// Every method that starts the programmer first checks that this file exists and returns
        /// false if it does not.
        /// </summary>
        private const string        programmerExePath     = @"C:\altera\qprogrammer\bin\quartus_pgm.exe";
        /// <summary>
        /// Only the starting capacity of the cable list and dictionary; more cables can still be
        /// added.
        /// </summary>
        private const int           cableCapacity         = 8;
        public UsbBlasterDriver() { }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("UsbBlasterDriver");
        
        /// <returns>false - Error reading cable list</returns>
        public static bool ReadUsbBlasterInfo(out System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> cables)
        {
            try
            {
                // If one cable's device read fails, false is returned while this dictionary stays
                // partly filled; only the exception path sets it to null.
                cables = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>(cableCapacity);
                System.Collections.Generic.List<string> names;
                bool v = ReadCableNames( out names );
                if ( !v ) return false;
                foreach (string cable in names)
                {
                    System.Collections.Generic.List<string> devs;
                    var v2 = ReadCableDevices( cable, out devs );
                    if ( !v2 ) return false;
                    // A cable name that is listed twice makes Add throw; the catch then returns
                    // false with a null dictionary.
                    cables.Add( cable, devs );
                }
                return true;
            }
            catch (Exception e)
            {
                cables = null;
                trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Could not read USB Blaster info with: {0}", e.Message );
                return false;
            }
        }
		
        /// <returns>false - Error</returns>
        public static bool UpdateFirmware( string cable, string filePath)
        {
            try
            {
                if ( !File.Exists( programmerExePath ) )
                {
                    trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Altera programmer exe missing");
                    return false;
                }

                // The programmer runs inside the firmware file's own folder and is given only the
                // quoted file name, so relative references in that file resolve there.
                string folder = Path.GetDirectoryName( filePath );
                string name = Path.GetFileName( filePath );

                int exitCode;
                using ( Process proc = new Process() )
                {
                    proc.StartInfo.FileName = programmerExePath;
                    proc.StartInfo.Arguments = "-c " + QuoteArgument( cable ) + " " + QuoteArgument( name );
                    proc.StartInfo.WorkingDirectory = folder;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.RedirectStandardOutput = false;
                    proc.StartInfo.RedirectStandardError = false;
                    
                    proc.Start();
                    // No timeout here, so the call blocks until the programmer exits; only exit
                    // code 0 counts as success.
                    proc.WaitForExit();
                    exitCode = proc.ExitCode;
                }
                // Waits five seconds after programming, even on failure, before the result is
                // returned.
                System.Threading.Thread.Sleep( 5000 );
                return exitCode == 0;
            }
            catch (Exception e)
            {
                trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Update firmware failed with: {0}", e.Message );
                return false;
            }
        }
        
        public static void SetSoundCardBlaster( PRIRORA.AudioEngineLib.Connection connection, bool enable)
        {
            // The message carries one bool. After sending, the method waits two seconds before
            // returning; the next two methods do the same with two bools.
            var tx = PRIRORA.AudioEngineLib.TxMessage.Allocate(30, 128);	
            tx.AddBool( enable );
            connection.SendMessage( tx, false ); 
            System.Threading.Thread.Sleep( 2000 );
        }
        
        public static void SetInternalBlacklightBlasters( PRIRORA.AudioEngineLib.Connection connection, bool first, bool second)
        {
            var tx = PRIRORA.AudioEngineLib.TxMessage.Allocate(31, 128);	
            tx.AddBool( first ); 
            tx.AddBool( second );
            connection.SendMessage( tx, false );
            System.Threading.Thread.Sleep( 2000 );
        }

        public static void SetExternalBlacklightBlasters( PRIRORA.AudioEngineLib.Connection connection, bool first, bool second )
        {
            var tx = PRIRORA.AudioEngineLib.TxMessage.Allocate(32, 128);	
            tx.AddBool( first ); 
            tx.AddBool( second );
            connection.SendMessage( tx, false );
            System.Threading.Thread.Sleep( 2000 );
        }
		
        /// <summary>
        /// The states of ParseDeviceLine: searching for the line that names the cable, reading the
        /// device lines under it, then stopping.
        /// </summary>
        private enum PgmParsePhase { Nothing, FoundHeader, Finished }

        /// <summary>
        /// Wraps the value in double quotes and escapes inner quotes with a backslash; for example,
        /// ab"c becomes "ab\"c", and null becomes an empty quoted pair.
        /// </summary>
        private static string QuoteArgument( string value )
        {
            return "\"" + ( value ?? "" ).Replace( "\"", "\\\"" ) + "\"";
        }
		
        /// <returns>false - Error</returns>
        private static bool ReadCableNames( out System.Collections.Generic.List<string> names )
        {
            try
            {
                names = new System.Collections.Generic.List<string>(cableCapacity);
                if ( !File.Exists( programmerExePath ) )
                {
                    trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Altera programmer exe missing");
                    return false;
                }

                string output;
                using ( Process proc = new Process() )
                {
                    proc.StartInfo.FileName = programmerExePath;
                    proc.StartInfo.Arguments = "-l";
                    proc.StartInfo.WorkingDirectory = ProcessUtil.ExecutableDirectory;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.StartInfo.RedirectStandardError = true;
                    // Standard error is redirected and drained asynchronously through OnError, so
                    // the programmer cannot block on a full error pipe while standard output is
                    // read to the end.
                    proc.ErrorDataReceived += OnError;
                    
                    proc.Start();
                    proc.BeginErrorReadLine();
                    // ReadToEnd returns only when the programmer closes its output, so the timed
                    // WaitForExit below runs after the output is complete; its result is not
                    // checked.
                    output = proc.StandardOutput.ReadToEnd();
                    proc.WaitForExit( 5000 ); // millisec
                }

                using ( StringReader reader = new StringReader( output ) )
                {
                    string line;
                    while ( null != ( line = reader.ReadLine() ) )
                        ParseCableLine( line, names );
                }
				return true;
            }
            catch (Exception e)
            {
                names = null;
                trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Could not read cable names with: {0}", e.Message );
                return false;
            }
        }
        
        /// <returns>false - Error</returns>
        private static bool ReadCableDevices( string cable, out System.Collections.Generic.List<string> devices )
        {
            try
            {
                devices = new System.Collections.Generic.List<string>(2);
                if ( !File.Exists( programmerExePath ) )
                {
                    trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Altera programmer exe missing");
                    return false;
                }
                
                string output;
                using ( Process proc = new Process() )
                {
                    proc.StartInfo.FileName = programmerExePath;
                    // -c selects the cable and -a asks the programmer to auto-detect the devices
                    // on it.
                    proc.StartInfo.Arguments = "-c " + QuoteArgument( cable ) + " -a";
                    proc.StartInfo.WorkingDirectory = ProcessUtil.ExecutableDirectory;
                    proc.StartInfo.UseShellExecute = false;
                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.StartInfo.RedirectStandardError = true;
                    proc.ErrorDataReceived += OnError;
                    
                    proc.Start();
                    proc.BeginErrorReadLine();
                    output = proc.StandardOutput.ReadToEnd();
                    proc.WaitForExit( 5000 ); // millisec
                }

                using ( StringReader reader = new StringReader( output ) )
                {
                    PgmParsePhase phase = PgmParsePhase.Nothing;
                    string line;
                    while ( null != ( line = reader.ReadLine() ) )
                    {
                        ParseDeviceLine( cable, ref phase, line, devices);
                        // Stops reading once the device list has ended, so later lines cannot add
                        // stray devices.
                        if ( phase == PgmParsePhase.Finished )
                            break;
                    }
                }
				return true;
            }
            catch ( Exception e )
            {
                devices = null;
                trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Could not read devices on cable with: {0}", e.Message );
                return false;
            }
        }
        
        /// <summary>
        /// Keeps any line that contains "USB-Blaster" and drops its first three characters; for
        /// example, "1) USB-Blaster [USB-0]" gives "USB-Blaster [USB-0]".
        /// </summary>
        private static void ParseCableLine( string line, System.Collections.Generic.List<string> names )
        {
            if ( line.Contains( "USB-Blaster" ) )
            {
                string cable = line.Substring( 3 );
                trace.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, "Found cable '{0}'", cable );
                names.Add( cable );
            }
        }
        
        /// <summary>
        /// Empty lines are skipped in every phase. Until a line contains the cable name, nothing is
        /// collected. After that, an Info or "Unable to read device chain" line ends the scan, an
        /// Error or "Unable to lock chain" line throws, and a line without a leading space ends the
        /// scan.
        /// </summary>
        private static void ParseDeviceLine( string cable, ref PgmParsePhase phase, string line, System.Collections.Generic.List<string> devices)
        {
            if ( string.IsNullOrEmpty( line ) ) return;

            switch ( phase )
            {
            case PgmParsePhase.Nothing :
                if ( line.Contains( cable ) ) phase = PgmParsePhase.FoundHeader;
                break;
            case PgmParsePhase.FoundHeader :
                if ( line.Contains( "Info" ) || line.Contains( "Unable to read device chain" ) ) phase = PgmParsePhase.Finished;
                else if ( line.Contains( "Error" ) || line.Contains( "Unable to lock chain" ) )
                {
                    // The exception is caught in ReadCableDevices, which then returns false with a
                    // null list.
                    throw new PRIRORA.AudioEngineLib.UsbBlaster.CableException( "Error while parsing device names.");
                }
                else if ( !line.StartsWith( " " ) ) phase = PgmParsePhase.Finished;
                else
                {
                    // Splitting on whitespace with empty entries removed means "  ABC  DEF" yields
                    // two parts, and DEF becomes the device name; any other number of parts ends
                    // the scan.
                    string[] parts = line.Split( null as char[], StringSplitOptions.RemoveEmptyEntries); 
                    if ( 2 != parts.Length ) phase = PgmParsePhase.Finished;
                    else
                    {
                        string dev = parts[1];
                        trace.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, "Found device '{0}'", dev );
                        devices.Add( dev );
                    }
                }
                break;
            default:
                break;
            }
        }
        
        /// <summary>
        /// Empty handler; it exists only so BeginErrorReadLine has somewhere to send standard-error
        /// lines.
        /// </summary>
        private static void OnError( object sender, System.Diagnostics.DataReceivedEventArgs e ) { }
    }
}
