/*
 * Adds console diagnostic commands under the "MODAL" interpreter level, and each command acts on
 * the wrapped manager. The commands create test dialogs of several types, hide a dialog by GUID
 * and print the manager's state. Dialogs that expect a reply get a thread-pool task that waits on
 * the request's response event and prints the result. Progress dialogs get a task that advances
 * the bar and then hides the dialog. Each task sets a debug thread name, logs any exception to the
 * trace source and clears the name in finally.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ModalDialogLib
{
    public class ModalDialogManagerDiags
    {
        private readonly ModalDialogManager _mdm;
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("ModalDialogManagerDiags");

        public ModalDialogManagerDiags(ModalDialogManager mdm)
        {
            _mdm = mdm;
            RegisterCommandsAndLevels();
        }

        private void RegisterCommandsAndLevels()
        {
            // Commands declared with MandatoryArgument receive the parsed values as
            // UserArgumentValues, while the others are called with no arguments.
            var level = Singleton<Interp>.Instance.FindOrAddLevel("MODAL", "Modal dialog diagnostic");
            level.AddCmd(new Cmd("SHOWMDM", "Show current state of modal dialog manager", ShowModalDialogManager));
            level.AddCmd(new Cmd("NEWPROG", "New progress dialog", NewProgressDlg, new MandatoryArgument("title", "title of dialog")));
            level.AddCmd(new Cmd("NEWPWD", "New password dialog", NewPasswordDlg, new MandatoryArgument("title", "title of dialog")));
            level.AddCmd(new Cmd("NEWOK", "New OK dialog", NewOkDlg,
                new MandatoryArgument("title", "title of dialog"),
                new MandatoryArgument("type", "button type")));
            level.AddCmd(new Cmd("NEWLOCK", "new surface lock window", NewSurfaceLockWindow));
            level.AddCmd(new Cmd("HIDE", "Hide a current dialog", HideDialog, new MandatoryArgument("guid", "GUID of dialog")));
        }

        private void NewSurfaceLockWindow()
        {
            // The lock window is limited to the local network group, and the empty list from
            // AllAppComponents targets every component.
            var rd = new RequestData(DialogType.SurfaceLock, "Surface Lock", "Surface Lock", NetworkDisplayScope.LocalNetworkGroup, RequestData.AllAppComponents());
            _mdm.ShowDialog(rd);
            UpdateReference(rd);
        }

        /// <summary>
        /// Fixed body text shared by the password and OK test dialogs.
        /// </summary>
        private const string generatorID = "Dialogue test text ABCDEF 1234567890";

        private void NewPasswordDlg(UserArgumentValues cmdargs)
        {
            var title = "";
            cmdargs.GetValueForArgument("title", out title);

            var rd = new RequestData(DialogType.PasswordPrompt, title, generatorID);
            _mdm.ShowDialog(rd);
            UpdateReference(rd);
        }

        private void NewOkDlg(UserArgumentValues cmdargs)
        {
            var title = "";
            cmdargs.GetValueForArgument("title", out title);
            UserPromptButtonType btnType;
            // Parses the "type" argument as a UserPromptButtonType and overrides the Ok default
            // that a UserPrompt request starts with.
            cmdargs.GetEnumValueForArgument("type", out btnType);

            var rd = new RequestData(DialogType.UserPrompt, title, generatorID) { ButtonType = btnType };
            _mdm.ShowDialog(rd);
            UpdateReference(rd);
        }

        private void HideDialog(UserArgumentValues cmdargs)
        {
            var strGuid = "";
            cmdargs.GetValueForArgument("guid", out strGuid);
            // Unparseable text is reported on the console and nothing is hidden.
            if (!Guid.TryParse(strGuid, out var guid))
            {
                Console.WriteLine("Bad GUID string.");
                return;
            }
            _mdm.HideDialog(guid);
        }

        private void ShowModalDialogManager()
        {
            _mdm.ShowConfig();
        }

        private void NewProgressDlg(UserArgumentValues cmdargs)
        {
            var title = "";
            cmdargs.GetValueForArgument("title", out title);

            // The title doubles as the body. The id returned by ShowDialog, rather than
            // rd.DialogId, is what the progress task updates and hides.
            var rd = new RequestData(DialogType.Progress, title, title);
            var id = _mdm.ShowDialog(rd);
            TestNode(id);
        }

        /// <summary>
        /// Progress starts at 0 and rises by 0.05 every 400 ms until it reaches 1.0. That gives
        /// about 20 updates over roughly 8 seconds, after which the dialog is hidden.
        /// </summary>
        private void TestNode(Guid uid)
        {
            Task.Run(
                () =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("DoProgressUpdate");
                        var progress = 0.0f;
                        while (progress < 1.0)
                        {
                            _mdm.UpdateDialog(uid, progress, "Modal Dialogue test with progress bar");
                            progress += 0.05f;
                            Thread.Sleep(400);
                        }

                        _mdm.HideDialog(uid);
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "DoProgressUpdate: {0}", ex);
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
        }

        /// <summary>
        /// WaitForResponseData is called with its default of -1, which waits indefinitely until
        /// InsertEditor sets the event with the user's reply.
        /// </summary>
        private void UpdateReference(RequestData data)
        {
            Task.Run(
                () =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("WaitForResponse");
                        if (data.WaitForResponseData())
                        {
                            Console.WriteLine("Received response of {0} for {1}", data.Response, data);
                        }
                        else
                        {
                            Console.WriteLine("Request timed out waiting for response");
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "WaitForResponse: {0}", ex);
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
        }
    }
}
