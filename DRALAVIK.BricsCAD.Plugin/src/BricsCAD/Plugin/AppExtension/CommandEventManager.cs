/*
 * Watches one document's commands and, for ERASE and MOVE, follows up on supports touched during
 * that command. The CommandWillStart handler stays attached for the document's lifetime. When
 * ERASE or MOVE starts, it attaches ended, cancelled and failed handlers and creates an
 * ObjectEventManager that records erased supports in the document's database. When such a command
 * ends, the recorded data is read and all exit handling is detached. Then LICAD.DelSupport is
 * called for each erased support, or each moved support is relocated and reconnected within one
 * DatabaseAccess. On cancel or failure the handling is only detached, and the recorded data is
 * dropped.
 */
using System;
using System.Linq;

using DRALAVIK.BricsCAD.Plugin.Properties;

using Bricscad.ApplicationServices;

using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace DRALAVIK.BricsCAD.Plugin.AppExtension
{
    public class CommandEventManager
    {
        /// <summary>
        /// The document whose command events are watched. It is fixed at construction, and
        /// DocumentEventManager uses it to find this manager when the document is destroyed.
        /// </summary>
        private readonly Document m_Doc = null;
        /// <summary>
        /// Exists only between EnableCmdExitEventHandling and DisableCmdExitEventHandling, so it
        /// holds the data of one ERASE or MOVE run; null otherwise.
        /// </summary>
        private ObjectEventManager ObjEventMgr = null;
        /// <summary>
        /// Guards against attaching CommandWillStart twice, because += with an equal delegate adds
        /// a second subscription and the handler would then run twice.
        /// </summary>
        private bool CmdWillStartHandlersActive;
        /// <summary>
        /// True while the ended, cancelled and failed handlers and ObjEventMgr are attached; both
        /// enable and disable check it, so each runs once per command.
        /// </summary>
        private bool CmdExitHandlersActive;

        public CommandEventManager(Document ForDoc)
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            this.m_Doc = ForDoc;
            // Attaches only CommandWillStart; the exit handlers are added per command when ERASE
            // or MOVE starts.
            this.EnableEventHandling();
        }

        public Document Document
        {
            get
            {
                return this.m_Doc;
            }
        }
        private void CommandWillStartEventHandler(object sender, Bricscad.ApplicationServices.CommandEventArgs e)
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            GlobalFunctions.LogAndPrint(e.GlobalCommandName + " was started");

            // Names are upper-cased with the invariant culture, so "erase" or "Move" match as
            // well; any other command leaves the exit handlers untouched.
            switch (e.GlobalCommandName.ToUpperInvariant())
            {
                case "ERASE":
                case "MOVE":
                    // enable command exit event handling for the command which starts deleting objects
                    this.EnableCmdExitEventHandling();
                    break;
                default:
                    break;
            }
        }
        private void CommandCancelledEventHandler(object sender, Bricscad.ApplicationServices.CommandEventArgs e)
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            GlobalFunctions.LogAndPrint(e.GlobalCommandName + " was canceled");
            // Any other command ending while the handlers are attached returns here, so the
            // handlers stay in place for the pending ERASE or MOVE.
            if (e.GlobalCommandName.ToUpperInvariant() != "ERASE" && e.GlobalCommandName.ToUpperInvariant() != "MOVE") return;
            // disable command exit event handling for all commands
            this.DisableCmdExitEventHandling();
        }
        private void CommandEndedEventHandler(object sender, Bricscad.ApplicationServices.CommandEventArgs e)
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            GlobalFunctions.LogAndPrint(e.GlobalCommandName + " ended");
            if (e.GlobalCommandName.ToUpperInvariant() != "ERASE" && e.GlobalCommandName.ToUpperInvariant() != "MOVE") return;


            // This throw is outside the try block below, so this exception is not logged by that
            // catch.
            if (this.ObjEventMgr == null)
            {
                throw (new Exception(Resources.ObjectEventManagerIsnTAssigned));
            }

            // get information collected during this command
            var deletedOids = this.ObjEventMgr.DeletedSupports;
            var movedOids = this.ObjEventMgr.MovedPipes;

            // disable command exit event handling for all commands
            this.DisableCmdExitEventHandling();

            // Errors while processing are logged and swallowed; exit handling has already been
            // detached at this point, so the next ERASE or MOVE starts fresh.
            try
            {
                switch (e.GlobalCommandName.ToUpperInvariant())
                {
                    case "ERASE":
                        {
                            // Each Value is the hanger mark recorded by ObjectEventManager, and
                            // the key, the erased object's id, is not passed on. For example, two
                            // recorded supports with marks A and B give two DelSupport calls in
                            // list order.
                            foreach (var oidKVP in deletedOids)
                            {
                                LICAD.DelSupport(oidKVP.Value);
                            }
                            break;
                        }

                    case "MOVE":
                        {
                            // Skips opening a DatabaseAccess when nothing was recorded.
                            if (movedOids.Any())
                            {
                                // One DatabaseAccess covers all moved supports and is committed
                                // once, after the loop.
                                using (var dba = DatabaseAccess.Create(this.m_Doc, false))
                                {
                                    foreach (var mvSp in movedOids)
                                    {
                                        // The key is the pipe id; the tuple holds the support id,
                                        // the port object and the displacement vector, in that
                                        // order.
                                        MoveSupport(dba, mvSp.Key, mvSp.Value.Item1, mvSp.Value.Item2, mvSp.Value.Item3);
                                    }
                                    dba.Commit();
                                }
                            }
                        }
                        break;

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }
        /// <summary>
        /// Opens the support for write and moves it by the vector, then adds the port and connects
        /// the support to the pipe through BlockGroupSingleton. An object that is not an Entity is
        /// skipped without error.
        /// </summary>
        private static void MoveSupport(DatabaseAccess dba, ObjectId pipeOId, ObjectId supportOId, object oPort, Vector3d move)
        {
            using (var obj = dba.GetObject(supportOId, OpenMode.ForWrite))
            {
                if (obj is Entity supportEnt)
                {
                    Transform.Move(supportEnt, move);

                    // Both calls get the same dba as the move, so their changes go into the same
                    // commit.
                    BlockGroupSingleton.Instance.AddPortToSupport(dba, supportOId, oPort);
                    BlockGroupSingleton.Instance.ConnectSupportToPipe(dba, supportOId, pipeOId);
                    dba.Commit();
                }
            }
        }
        private void CommandFailedEventHandler(object sender, Bricscad.ApplicationServices.CommandEventArgs e)
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            GlobalFunctions.LogAndPrint(e.GlobalCommandName + " failed");
            if (e.GlobalCommandName.ToUpperInvariant() != "ERASE" && e.GlobalCommandName.ToUpperInvariant() != "MOVE") return;
            // disable command exit event handling for all commands
            this.DisableCmdExitEventHandling();
        }

        /// <summary>
        /// Repeated calls do nothing while CmdWillStartHandlersActive is true. With a null document
        /// nothing is attached and the flag stays false.
        /// </summary>
        public void EnableEventHandling()
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            if (this.CmdWillStartHandlersActive == false)
            {
                try
                {
                    if (this.m_Doc != null)
                    {
                        // register eventhandler for all commands executed
                        this.m_Doc.CommandWillStart += new Bricscad.ApplicationServices.CommandEventHandler(this.CommandWillStartEventHandler);
                        this.CmdWillStartHandlersActive = true;
                    }
                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogAndPrint(ex);
                }
            }
        }
        /// <summary>
        /// Detaches command-exit handling first, so an ERASE or MOVE still in progress does not
        /// keep its handlers or an ObjectEventManager attached after this call.
        /// </summary>
        public void DisableEventHandling()
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            // ensure that this is disabled if an command execution stops
            this.DisableCmdExitEventHandling();

            if (this.CmdWillStartHandlersActive == true)
            {
                try
                {
                    if (this.m_Doc != null)
                    {
                        // unregister eventhandler for all commands executed
                        this.m_Doc.CommandWillStart -= new Bricscad.ApplicationServices.CommandEventHandler(this.CommandWillStartEventHandler);
                        this.CmdWillStartHandlersActive = false;
                    }
                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogAndPrint(ex);
                }
            }
        }
        /// <summary>
        /// Called from CommandWillStartEventHandler. The exit handlers are attached before
        /// ObjEventMgr is created. Every error, including a missing document, is logged rather than
        /// passed to the host.
        /// </summary>
        private void EnableCmdExitEventHandling()
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            if (this.CmdExitHandlersActive == false)
            {
                try
                {
                    // A manager that still exists while the flag is false is treated as an
                    // inconsistent state: the exception is logged and nothing is attached.
                    if (this.ObjEventMgr != null)
                    {
                        throw (new Exception(Resources.ObjectEventManagerIsStillExisting));
                    }

                    if (this.m_Doc != null)
                    {
                        /* register event handler for command cancelled/ended/failed */
                        this.m_Doc.CommandCancelled += new Bricscad.ApplicationServices.CommandEventHandler(this.CommandCancelledEventHandler);
                        this.m_Doc.CommandEnded += new Bricscad.ApplicationServices.CommandEventHandler(this.CommandEndedEventHandler);
                        this.m_Doc.CommandFailed += new Bricscad.ApplicationServices.CommandEventHandler(this.CommandFailedEventHandler);
                        this.CmdExitHandlersActive = true;

                        /* register objecteventhandler */
                        this.ObjEventMgr = new ObjectEventManager(this.m_Doc.Database);
                    }
                    else
                    {
                        throw (new Exception(string.Format(Resources.X0X1M_DocIsNothing, this, ActualMethod)));
                    }
                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogAndPrint(ex);
                }
            }
        }
        /// <summary>
        /// Reverses EnableCmdExitEventHandling. The ObjectEventManager stops listening and is
        /// released first, which drops its recorded lists unless a caller already holds them. Then
        /// the three exit handlers are removed.
        /// </summary>
        private void DisableCmdExitEventHandling()
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            if (this.CmdExitHandlersActive == true)
            {
                try
                {
                    this.ObjEventMgr.DisableEventHandling();
                    this.ObjEventMgr = null;

                    if (this.m_Doc != null)
                    {
                        this.m_Doc.CommandCancelled -= new Bricscad.ApplicationServices.CommandEventHandler(this.CommandCancelledEventHandler);
                        this.m_Doc.CommandEnded -= new Bricscad.ApplicationServices.CommandEventHandler(this.CommandEndedEventHandler);
                        this.m_Doc.CommandFailed -= new Bricscad.ApplicationServices.CommandEventHandler(this.CommandFailedEventHandler);

                        this.CmdExitHandlersActive = false;
                    }
                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogAndPrint(ex);
                }
            }
        }
    }
}
