/*
 * Watches one AutoCAD document for ERASE and MOVE commands and applies their effect on pipe
 * supports once the command ends. The constructor subscribes to CommandWillStart. When ERASE or
 * MOVE starts, the Cancelled, Ended and Failed events are subscribed and an ObjectEventManager is
 * created on the document's database to collect deleted supports and moved pipes. Whichever of
 * those exit events arrives first for that command tears the tracking down again. On a normal end,
 * ERASE passes each collected value to LICAD.DelSupport, and MOVE moves each recorded support by
 * its vector, re-adds its port and reconnects it to the pipe inside one committed database access.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DRALAVIK.AutoCAD.Plugin.AppExtension
{
    public class CommandEventManager
    {
        /// <summary>
        /// Exists only between the start of an ERASE or MOVE and that command's exit event;
        /// EnableCmdExitEventHandling refuses to create a second one while this is set.
        /// </summary>
        private ObjectEventManager ObjEventMgr = null;
        /// <summary>
        /// These flags record whether the handlers are attached, so enable and disable calls can
        /// repeat without subscribing a handler twice or detaching one that was never added.
        /// </summary>
        private bool CmdWillStartHandlersActive = false;
        private bool CmdExitHandlersActive = false;
        private readonly Document m_Doc = null;

        /// <summary>
        /// Subscribes at once, so commands on ForDoc are seen from construction on; with a null
        /// ForDoc nothing is subscribed and CmdWillStartHandlersActive stays false.
        /// </summary>
        public CommandEventManager(Document ForDoc)
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            m_Doc = ForDoc;
            EnableEventHandling();
        }

        public Document Document { get { return (m_Doc); } }

        private void CommandWillStartEventHandler(object sender, CommandEventArgs e)
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            GlobalFunctions.LogAndPrint(e.GlobalCommandName + " was started");

            // A second ERASE or MOVE starting while tracking is on changes nothing, because
            // EnableCmdExitEventHandling returns when CmdExitHandlersActive is already true.
            switch (e.GlobalCommandName.ToUpperInvariant())
            {
                case "ERASE":
                case "MOVE":
                    EnableCmdExitEventHandling();
                    break;
            }
        }

        private void CommandCancelledEventHandler(object sender, CommandEventArgs e)
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            GlobalFunctions.LogAndPrint(e.GlobalCommandName + " was canceled");
            // Other command names are ignored, so for example a ZOOM cancelled while a MOVE is
            // running leaves the MOVE tracking in place.
            if (e.GlobalCommandName.ToUpperInvariant() != "ERASE" && e.GlobalCommandName.ToUpperInvariant() != "MOVE") return;
            DisableCmdExitEventHandling();
        }

        private void CommandEndedEventHandler(object sender, CommandEventArgs e)
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            GlobalFunctions.LogAndPrint(e.GlobalCommandName + " ended");
            if (e.GlobalCommandName.ToUpperInvariant() != "ERASE" && e.GlobalCommandName.ToUpperInvariant() != "MOVE") return;
            // This check sits before the try, so its exception leaves the handler rather than
            // being logged by the catch below.
            if (ObjEventMgr == null) throw new Exception(Properties.Resources.ObjectEventManagerIsnTAssigned);
            // Both collections are taken before DisableCmdExitEventHandling, which sets
            // ObjEventMgr to null.
            IEnumerable<KeyValuePair<ObjectId, string>> DeletedSupports = ObjEventMgr.DeletedSupports;
            IEnumerable<KeyValuePair<ObjectId, Tuple<ObjectId, object, Vector3d>>> MovedPipes = ObjEventMgr.MovedPipes;
            // Tracking is stopped before any support is changed, so the edits below are made after
            // ObjEventMgr.DisableEventHandling has run.
            DisableCmdExitEventHandling();
            try
            {
                switch (e.GlobalCommandName.ToUpperInvariant())
                {
                    case "ERASE":
                        foreach (var _deletedItem in DeletedSupports)
                        {
                            LICAD.DelSupport(_deletedItem.Value);
                        }
                        break;
                    case "MOVE":
                        // With no moved pipes, no database access is opened and nothing is
                        // committed.
                        if (MovedPipes.Any())
                        {
                            using (var dba = DatabaseAccess.Create(m_Doc, false))
                            {
                                // Each entry's key is the pipe, Item1 the support, Item2 the port
                                // object and Item3 the displacement, in the order MoveSupport
                                // takes them.
                                foreach (var _movedPipe in MovedPipes)
                                {
                                    MoveSupport(dba, _movedPipe.Key, _movedPipe.Value.Item1, _movedPipe.Value.Item2, _movedPipe.Value.Item3);
                                }
                                // Commits the outer access after all supports are moved.
                                dba.Commit();
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failure on one support skips the remaining ones, and for MOVE the Commit call
                // is then never reached.
                GlobalFunctions.LogAndPrint(ex);
            }
        }


        /// <summary>
        /// Opens the support for write in the caller's access and skips objects that are not an
        /// Entity. The entity is moved first, then its port is added and it is connected to the
        /// pipe through BlockGroupSingleton, all within dba so the caller's single Commit covers
        /// every support.
        /// </summary>
        static void MoveSupport(DatabaseAccess dba, ObjectId pipeOId, ObjectId supportOId, object oPort, Vector3d move)
        {
            using (DBObject dBObject = dba.GetObject(supportOId, OpenMode.ForWrite))
            {
                if (dBObject is Entity e)
                {
                    Transform.Move(e, move);
                    BlockGroupSingleton.Instance.AddPortToSupport(dba, supportOId, oPort);
                    BlockGroupSingleton.Instance.ConnectSupportToPipe(dba, supportOId, pipeOId);
                }
            }
        }


        private void CommandFailedEventHandler(object sender, CommandEventArgs e)
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            GlobalFunctions.LogAndPrint(e.GlobalCommandName + " failed");
            if (e.GlobalCommandName.ToUpperInvariant() != "ERASE" && e.GlobalCommandName.ToUpperInvariant() != "MOVE") return;
            DisableCmdExitEventHandling();
        }

        /// <summary>
        /// Attaches only CommandWillStart; the exit events are attached per command by
        /// EnableCmdExitEventHandling.
        /// </summary>
        public void EnableEventHandling()
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            if (!CmdWillStartHandlersActive)
            {
                try
                {
                    if (m_Doc != null)
                    {
                        m_Doc.CommandWillStart += CommandWillStartEventHandler;
                        CmdWillStartHandlersActive = true;
                    }
                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogAndPrint(ex);
                }
            }
        }

        /// <summary>
        /// Detaches the per-command exit handlers first, then CommandWillStart, so no tracking is
        /// left behind when the manager stops.
        /// </summary>
        public void DisableEventHandling()
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            DisableCmdExitEventHandling();
            if (CmdWillStartHandlersActive)
            {
                try
                {
                    if (m_Doc != null)
                    {
                        m_Doc.CommandWillStart -= CommandWillStartEventHandler;
                        CmdWillStartHandlersActive = false;
                    }
                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogAndPrint(ex);
                }
            }
        }

        private void EnableCmdExitEventHandling()
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            if (!CmdExitHandlersActive)
            {
                try
                {
                    // Thrown inside the try, so a leftover ObjectEventManager is only logged and
                    // no exit handlers are attached.
                    if (ObjEventMgr != null) throw new Exception(Properties.Resources.ObjectEventManagerIsStillExisting);
                    if (m_Doc != null)
                    {
                        m_Doc.CommandCancelled += CommandCancelledEventHandler;
                        m_Doc.CommandEnded += CommandEndedEventHandler;
                        m_Doc.CommandFailed += CommandFailedEventHandler;
                        CmdExitHandlersActive = true;
                        // The ObjectEventManager is created only after all three exit handlers are
                        // attached.
                        ObjEventMgr = new ObjectEventManager(m_Doc.Database);
                    }
                    else throw new Exception(string.Format(Properties.Resources.X0X1M_DocIsNothing, this, _methodName));
                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogAndPrint(ex);
                }
            }
        }

        private void DisableCmdExitEventHandling()
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            if (CmdExitHandlersActive)
            {
                try
                {
                    // The ObjectEventManager is disabled and released before the document's exit
                    // handlers are detached.
                    ObjEventMgr.DisableEventHandling();
                    ObjEventMgr = null;
                    if (m_Doc != null)
                    {
                        m_Doc.CommandCancelled -= CommandCancelledEventHandler;
                        m_Doc.CommandEnded -= CommandEndedEventHandler;
                        m_Doc.CommandFailed -= CommandFailedEventHandler;
                        CmdExitHandlersActive = false;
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
