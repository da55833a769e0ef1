/*
 * Keeps one CommandEventManager for each open AutoCAD document for the lifetime of the plugin. A
 * single shared instance is built on first access to Instance. Its constructor wraps every
 * document already open and subscribes to the document collection. A newly created document gets
 * the support-layer check and a manager of its own, and a document that becomes current gets the
 * same check. A document about to be destroyed has its manager's handlers removed and is dropped
 * from the list.
 */
namespace DRALAVIK.AutoCAD3D.Plugin.AppExtension
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using Autodesk.AutoCAD.ApplicationServices;

    public class DocumentEventManager
    {
        #region Instance Fields

        /// <summary>
        /// Holds one entry per wrapped document; the destroy handler matches entries back to their
        /// document by comparing Document.
        /// </summary>
        List<CommandEventManager> _ListOfCmdEventMgrs = new List<CommandEventManager>();
        DocumentCollection _DocMan;
        /// <summary>
        /// Guards the three collection subscriptions, so enabling or disabling twice has no extra
        /// effect.
        /// </summary>
        bool _HandlersEnabled;
        /// <summary>
        /// Created lazily by Instance; the constructor is private, so this is the only instance.
        /// </summary>
        private static DocumentEventManager myInstance;

        #endregion

        #region Constructors

        ///========================================================================================
        /// <summary>
        ///     Konstruktor
        /// </summary>
        ///========================================================================================
        private DocumentEventManager()
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );

            _DocMan = Application.DocumentManager;

            // Documents that are already open are wrapped here, because the DocumentCreated
            // subscription below covers only documents created afterwards.
            foreach (Document Doc in _DocMan)
            {
                _ListOfCmdEventMgrs.Add( new CommandEventManager( Doc ) );
            }

            EnableEventHandling();
        }

        #endregion

        #region Properties

        ///========================================================================================
        /// <summary>
        ///     Property Instance
        /// </summary>
        ///========================================================================================
        public static DocumentEventManager Instance
        {
            get
            {
                // The first access both creates the instance and subscribes to document events;
                // later accesses return the same object.
                if(myInstance == null)
                {
                    myInstance = new DocumentEventManager();
                }

                return (myInstance);
            }
        }

        #endregion

        #region EventHandlers

        ///====================================================================================
        /// <summary>
        ///     Aktiviert die EventHandler
        /// </summary>
        ///====================================================================================
        public void EnableEventHandling()
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );

            try
            {
                if(!_HandlersEnabled)
                {
                    _DocMan.DocumentCreated += DocumentCreatedEventHandler;
                    _DocMan.DocumentBecameCurrent += DocumentBecameCurrentEventHandler;
                    _DocMan.DocumentToBeDestroyed += DocumentToBeDestroyedEventHandler;
                    _HandlersEnabled = true;
                }
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint( ex );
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

            try
            {
                if(_HandlersEnabled)
                {
                    _DocMan.DocumentCreated -= DocumentCreatedEventHandler;
                    _DocMan.DocumentBecameCurrent -= DocumentBecameCurrentEventHandler;
                    _DocMan.DocumentToBeDestroyed -= DocumentToBeDestroyedEventHandler;
                    _HandlersEnabled = false;
                }
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint( ex );
            }
        }

        #endregion

        #region EventHandlers

        private void DocumentCreatedEventHandler( object sender, DocumentCollectionEventArgs e )
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );
            try
            {
                // The check runs before the document is wrapped. If it throws, the new document
                // gets no CommandEventManager and the error is only logged.
                CheckSettings.CheckDoc4DralavikSupportLayer( verbose: true );
                GlobalFunctions.LogAndPrint( e.Document.Name + " created" );
                _ListOfCmdEventMgrs.Add( new CommandEventManager( e.Document ) );
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint( ex );
            }
        }

        private void DocumentBecameCurrentEventHandler( object sender, DocumentCollectionEventArgs e )
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );
            GlobalFunctions.LogAndPrint( e.Document?.Name + " activated" );

            try
            {
                CheckSettings.CheckDoc4DralavikSupportLayer( verbose: true );
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint( ex );
            }
        }

        private void DocumentToBeDestroyedEventHandler( object sender, DocumentCollectionEventArgs e )
        {
            string methodeName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint( ToString() + "." + methodeName + " started" );
            GlobalFunctions.LogAndPrint( e.Document?.Name + "  will be destroyed" );
            try
            {
                // Iterates backwards so that RemoveAt does not shift entries still to be visited,
                // and every match is removed, not just the first. Example: list [A, B, A] with A
                // closing: i=2 removes, i=1 keeps B, i=0 removes, leaving [B].
                for (int i = _ListOfCmdEventMgrs.Count - 1; i >= 0; i += -1)
                {
                    if(_ListOfCmdEventMgrs[i].Document == e.Document)
                    {
                        // Unsubscribes the manager from the document's command events before the
                        // manager is dropped.
                        _ListOfCmdEventMgrs[i].DisableEventHandling();
                        _ListOfCmdEventMgrs.RemoveAt( i );
                    }
                }
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.LogAndPrint( ex );
            }
        }

        #endregion
    }
}
