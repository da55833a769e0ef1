/*
 * Tracks the commands of one AutoCAD document so that supports can be removed after the ERASE
 * command finishes. The constructor subscribes only to CommandWillStart. When ERASE starts, the
 * cancel, end and fail handlers are attached, and an ObjectEventManager is created for the
 * document's database to collect erased objects. When ERASE ends normally, the collected (object
 * id, string) pairs are read and each string is passed to LICAD.DelSupport; on cancel or failure
 * nothing is deleted. Every exit path tears down the end handlers and the object manager, so the
 * object watcher lives only for the span of one ERASE.
 */
namespace DRALAVIK.AutoCAD3D.Plugin.AppExtension
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Properties;

    public class CommandEventManager
    {
        #region Instance Fields

        /// <summary>
        /// The document whose command events are watched; it is fixed at construction and exposed
        /// through Document so the owner can find this manager again when the document is
        /// destroyed.
        /// </summary>
        private readonly Document _Doc;
        /// <summary>
        /// Exists only from the start of an ERASE until its end, cancel or failure;
        /// EnableCmdExitEventHandling refuses to create a second one while this is set.
        /// </summary>
        private ObjectEventManager _ObjEventMgr;
        /// <summary>
        /// True while CommandWillStart is subscribed, so repeated EnableEventHandling calls do not
        /// add the handler twice.
        /// </summary>
        private bool _CmdWillStartHandlersActive;
        /// <summary>
        /// True while the cancel, end and fail handlers are subscribed; DisableCmdExitEventHandling
        /// acts only when it is set.
        /// </summary>
        private bool _CmdExitHandlersActive;

        #endregion

        #region Constructors

        ///========================================================================================
        /// <summary>
        ///     Konstruktor
        /// </summary>
        ///========================================================================================
        public CommandEventManager( Document ForDoc )
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );
            _Doc = ForDoc;
            // Subscribing here means ERASE is watched from the moment the document is wrapped.
            EnableEventHandling();
        }

        #endregion

        #region Properties

        ///========================================================================================
        /// <summary>
        ///     Property Document
        /// </summary>
        ///========================================================================================
        public Document Document
        {
            get
            {
                return (_Doc);
            }
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Starts the erase tracking. GlobalCommandName is upper-cased before the comparison, so
        /// "erase" or "Erase" also match; any other command leaves the manager idle.
        /// </summary>
        private void CommandWillStartEventHandler( object sender, CommandEventArgs e )
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );
            GlobalFunctions.LogAndPrint( e.GlobalCommandName + " was started" );
            if(e.GlobalCommandName.ToUpper().Equals( "ERASE" ))
            {
                EnableCmdExitEventHandling();
            }
        }

        /// <summary>
        /// A cancelled ERASE deletes nothing: the records collected so far are dropped together
        /// with the object manager.
        /// </summary>
        private void CommandCancelledEventHandler( object sender, CommandEventArgs e )
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );
            GlobalFunctions.LogAndPrint( e.GlobalCommandName + " was canceled" );
            if(!e.GlobalCommandName.ToUpper().Equals( "ERASE" )) return;
            DisableCmdExitEventHandling();
        }

        /// <summary>
        /// Runs when a command finishes normally; for ERASE it turns the collected erased-object
        /// records into DelSupport calls.
        /// </summary>
        private void CommandEndedEventHandler( object sender, CommandEventArgs e )
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );
            GlobalFunctions.LogAndPrint( e.GlobalCommandName + " ended" );
            if(!e.GlobalCommandName.ToUpper().Equals( "ERASE" )) return;
            if(_ObjEventMgr == null)
            {
                // The manager is created when ERASE starts, so reaching this point without one
                // means the start handler did not set up the tracking; this throw sits outside the
                // try below and is not logged here.
                throw new Exception( Resources.ObjectEventManagerIsnTAssigned );
            }

            // The reference is taken before the teardown below sets _ObjEventMgr to null.
            // SelectedSupports returns the manager's own list, so the collected entries stay
            // reachable through this variable.
            List<KeyValuePair<ObjectId, string>> ListToProcess = _ObjEventMgr.SelectedSupports;
            // Because ObjectErased is unsubscribed first, objects erased while DelSupport runs are
            // not added to the list being iterated.
            DisableCmdExitEventHandling();

            try
            {
                if(e.GlobalCommandName.ToUpper().Equals( "ERASE" ))
                {
                    foreach (KeyValuePair<ObjectId, string> hm in ListToProcess)
                    {
                        // Only the string part of each pair is used; the ObjectId key is not
                        // passed on. An exception from one call ends the loop, so later entries
                        // are skipped and the error is only logged.
                        LICAD.DelSupport( hm.Value );
                    }
                }
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint( ex );
            }
        }

        /// <summary>
        /// Runs the same teardown as cancel, so a failed ERASE deletes no supports.
        /// </summary>
        private void CommandFailedEventHandler( object sender, CommandEventArgs e )
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );
            GlobalFunctions.LogAndPrint( e.GlobalCommandName + " failed" );
            if(!e.GlobalCommandName.ToUpper().Equals( "ERASE" )) return;
            DisableCmdExitEventHandling();
        }

        #endregion

        #region Methods

        ///====================================================================================
        /// <summary>
        ///     Aktiviert die EventHandler
        /// </summary>
        ///====================================================================================
        public void EnableEventHandling()
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );

            // If there is no document, nothing is subscribed and the flag stays false, so a later
            // call can try again.
            if(!_CmdWillStartHandlersActive)
            {
                try
                {
                    if(_Doc != null)
                    {
                        _Doc.CommandWillStart += CommandWillStartEventHandler;
                        _CmdWillStartHandlersActive = true;
                    }
                }
                catch (System.Exception ex)
                {
                    GlobalFunctions.LogAndPrint( ex );
                }
            }
        }

        ///====================================================================================
        /// <summary>
        ///     Deaktiviert die EventHandler
        /// </summary>
        ///====================================================================================
        public void DisableEventHandling()
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );
            // The per-ERASE handlers are removed first, so a document dropped in the middle of an
            // ERASE does not keep its object watcher subscribed.
            DisableCmdExitEventHandling();
            if(_CmdWillStartHandlersActive)
            {
                try
                {
                    if(_Doc != null)
                    {
                        _Doc.CommandWillStart -= CommandWillStartEventHandler;
                        _CmdWillStartHandlersActive = false;
                    }
                }
                catch (System.Exception ex)
                {
                    GlobalFunctions.LogAndPrint( ex );
                }
            }
        }

        ///====================================================================================
        /// <summary>
        ///     Aktiviert die EventHandler für den Befehlsabbruch
        /// </summary>
        ///====================================================================================
        private void EnableCmdExitEventHandling()
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );

            if(!_CmdExitHandlersActive)
            {
                try
                {
                    // A live manager here means an earlier ERASE was never closed out. The
                    // exception is caught below, so nothing is subscribed for this ERASE and the
                    // old manager stays.
                    if(_ObjEventMgr != null)
                    {
                        throw new Exception( Resources.ObjectEventManagerIsStillExisting );
                    }
                    if(_Doc != null)
                    {
                        _Doc.CommandCancelled += CommandCancelledEventHandler;
                        _Doc.CommandEnded += CommandEndedEventHandler;
                        _Doc.CommandFailed += CommandFailedEventHandler;
                        _CmdExitHandlersActive = true;
                        // Created after the exit handlers are attached, so its records start with
                        // this ERASE.
                        _ObjEventMgr = new ObjectEventManager( _Doc.Database );
                    }
                    else
                    {
                        // The exception is caught and logged, leaving both the handlers and the
                        // object manager unset.
                        throw new Exception( String.Format( Resources.X0X1M_DocIsNothing, this, methodeName ) );
                    }
                }
                catch (System.Exception ex)
                {
                    GlobalFunctions.LogAndPrint( ex );
                }
            }
        }

        ///====================================================================================
        /// <summary>
        ///     Deaktiviert die EventHandler für den Befehlsabbruch
        /// </summary>
        ///====================================================================================
        private void DisableCmdExitEventHandling()
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );

            // When nothing is active this does nothing, which lets cancel, fail, end and
            // DisableEventHandling all call it freely.
            if(_CmdExitHandlersActive)
            {
                try
                {
                    // The manager is stopped and released before the handlers are removed. Its
                    // list is discarded here unless a caller kept a reference, as the end handler
                    // does.
                    _ObjEventMgr.DisableEventHandling();
                    _ObjEventMgr = null;

                    if(_Doc != null)
                    {
                        _Doc.CommandCancelled -= CommandCancelledEventHandler;
                        _Doc.CommandEnded -= CommandEndedEventHandler;
                        _Doc.CommandFailed -= CommandFailedEventHandler;
                        _CmdExitHandlersActive = false;
                    }
                }
                catch (System.Exception ex)
                {
                    GlobalFunctions.LogAndPrint( ex );
                }
            }
        }

        #endregion
    }
}
