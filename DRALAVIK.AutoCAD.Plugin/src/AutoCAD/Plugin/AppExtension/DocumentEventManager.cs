/*
 * Keeps a list of per-document command watchers in step with the open documents. The singleton
 * constructor wraps every document already open, then subscribes to the document manager's create,
 * activate and destroy events. Those handlers add a watcher for each new document, run the project
 * and layer checks on activation, and detach and drop a closing document's watchers. One flag
 * guards both EnableEventHandling and DisableEventHandling, so repeated calls neither double nor
 * skip a subscription. Handler exceptions are logged and swallowed, so a failure in one event does
 * not stop later ones.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DRALAVIK.AutoCAD.Plugin.AppExtension
{
    /// <summary>
    /// Singleton that keeps one CommandEventManager per open document and tracks document create,
    /// activate and destroy events.
    /// </summary>
    public class DocumentEventManager
    {
        /// <summary>
        /// Captured once in the constructor, so handlers are removed from the same collection they
        /// were added to.
        /// </summary>
        private readonly DocumentCollection DocMan;
        private static DocumentEventManager myInstance;
        private bool HandlersEnabled = false;
        /// <summary>
        /// Each entry is already subscribed to CommandWillStart when added. Entries are removed
        /// only by DocumentToBeDestroyedEventHandler.
        /// </summary>
        private readonly List<CommandEventManager> m_CmdEventHandlers = new List<CommandEventManager>();

        private DocumentEventManager()
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            DocMan = Application.DocumentManager;
            // Documents already open when the add-in loads get a manager here, since
            // DocumentCreated fires only for later ones.
            foreach (Document d in DocMan) m_CmdEventHandlers.Add(new CommandEventManager(d));
            // Document-level events are attached last, after the documents already open are
            // wrapped.
            EnableEventHandling();
        }

        public static DocumentEventManager Instance
        {
            get
            {
                // Lazy creation without locking; expected to be reached on the host's main thread.
                if (myInstance == null) myInstance = new DocumentEventManager();
                return (myInstance);
            }
        }

        public void EnableEventHandling()
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            try
            {
                // Makes a second call a no-op; without it each handler would run twice per event.
                if (!HandlersEnabled)
                {
                    DocMan.DocumentCreated += DocumentCreatedEventHandler;
                    DocMan.DocumentBecameCurrent += DocumentBecameCurrentEventHandler;
                    DocMan.DocumentToBeDestroyed += DocumentToBeDestroyedEventHandler;
                    HandlersEnabled = true;
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        public void DisableEventHandling()
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            try
            {
                if (HandlersEnabled)
                {
                    DocMan.DocumentCreated -= DocumentCreatedEventHandler;
                    DocMan.DocumentBecameCurrent -= DocumentBecameCurrentEventHandler;
                    DocMan.DocumentToBeDestroyed -= DocumentToBeDestroyedEventHandler;
                    // Only the three document events are detached here; the per-document command
                    // managers in the list stay subscribed.
                    HandlersEnabled = false;
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        private void DocumentCreatedEventHandler(object sender, DocumentCollectionEventArgs e)
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            try
            {
                // Passes true on creation, unlike the call on activation, which uses the default.
                CheckSettings.CheckDoc4DralavikSupportLayer(true);
                GlobalFunctions.LogAndPrint(e.Document.Name + " created");
                // Runs after the layer check, so if that check throws, the catch skips this add
                // and the new document gets no command watcher.
                m_CmdEventHandlers.Add(new CommandEventManager(e.Document));
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        private void DocumentBecameCurrentEventHandler(object sender, DocumentCollectionEventArgs e)
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            GlobalFunctions.LogAndPrint(e.Document?.Name + " activated");
            try
            {
                // Project membership is checked before the support layer, on every activation.
                Plant3DProjectInfo.CheckDwgBelongsToPlant3DProject();
                CheckSettings.CheckDoc4DralavikSupportLayer(true);
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        private void DocumentToBeDestroyedEventHandler(object sender, DocumentCollectionEventArgs e)
        {
            string _methodName = MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(ToString() + "." + _methodName + " started");
            GlobalFunctions.LogAndPrint(e.Document?.Name + "  will be destroyed");
            try
            {
                // Walks backward so RemoveAt does not shift unvisited entries; every manager for
                // the document is detached, not just the first.
                for (int i = m_CmdEventHandlers.Count - 1; i >= 0; i--)
                {
                    // Matches by reference against the Document stored when the manager was
                    // created.
                    if (m_CmdEventHandlers[i].Document == e.Document)
                    {
                        // Disabling before removal unsubscribes CommandWillStart and any armed
                        // exit handlers, so the dropped manager stays detached from the closing
                        // document.
                        m_CmdEventHandlers[i].DisableEventHandling();
                        m_CmdEventHandlers.RemoveAt(i);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }
    }
}
