/*
 * Keeps one CommandEventManager for each open document for the lifetime of the application. The
 * single instance is built on the first read of Instance. It wraps every document already open and
 * then listens to the document collection. A created document gets its own manager, and a document
 * about to be destroyed has its manager disabled and removed. Creation and activation both run
 * CheckSettings.CheckDoc4DralavikSupportLayer in info-only mode. Licad4AcadAppExt reads the
 * instance at load and calls DisableEventHandling at shutdown.
 */
using System;
using System.Collections.Generic;

using Bricscad.ApplicationServices;


namespace DRALAVIK.BricsCAD.Plugin.AppExtension
{
    public class DocumentEventManager
    {
        #region singleton pattern

        /// <summary>
        /// Set on the first read of Instance and never reset afterwards.
        /// </summary>
        private static DocumentEventManager myInstance;

        /// <summary>
        /// The host's document collection, cached once so that the same object is used to attach
        /// and detach the events.
        /// </summary>
        private readonly DocumentCollection DocMan;

        private DocumentEventManager()
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            this.DocMan = Bricscad.ApplicationServices.Application.DocumentManager;
            // m_CmdEventHandlers is filled by its field initializer before this constructor body
            // runs, so adding to it here works even though it is declared further down.
            foreach (Document d in this.DocMan)
            {
                this.m_CmdEventHandlers.Add(new CommandEventManager(d));
            }

            this.EnableEventHandling();
        }

        #endregion singleton pattern

        public static DocumentEventManager Instance
        {
            get
            {
                if (myInstance == null)
                {
                    myInstance = new DocumentEventManager();
                }

                return myInstance;
            }
        }

        /// <summary>
        /// Normally holds one entry per document; DocumentToBeDestroyedEventHandler removes every
        /// entry whose Document matches, so duplicates would be cleared as well.
        /// </summary>
        private readonly List<CommandEventManager> m_CmdEventHandlers = new List<CommandEventManager>();

        #region eventhandling

        /// <summary>
        /// Prevents a second subscription to the collection events, which would make each handler
        /// run twice per event.
        /// </summary>
        private bool HandlersEnabled;

        public void EnableEventHandling()
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            try
            {
                if (this.HandlersEnabled == false)
                {
                    this.DocMan.DocumentCreated += new Bricscad.ApplicationServices.DocumentCollectionEventHandler(this.DocumentCreatedEventHandler);
                    this.DocMan.DocumentBecameCurrent += new Bricscad.ApplicationServices.DocumentCollectionEventHandler(this.DocumentBecameCurrentEventHandler);
                    this.DocMan.DocumentToBeDestroyed += new Bricscad.ApplicationServices.DocumentCollectionEventHandler(this.DocumentToBeDestroyedEventHandler);

                    this.HandlersEnabled = true;
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }
        /// <summary>
        /// Detaches only the three collection events; the per-document managers in
        /// m_CmdEventHandlers stay attached to their documents.
        /// </summary>
        public void DisableEventHandling()
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            try
            {
                if (this.HandlersEnabled == true)
                {
                    this.DocMan.DocumentCreated -= new Bricscad.ApplicationServices.DocumentCollectionEventHandler(this.DocumentCreatedEventHandler);
                    this.DocMan.DocumentBecameCurrent -= new Bricscad.ApplicationServices.DocumentCollectionEventHandler(this.DocumentBecameCurrentEventHandler);
                    this.DocMan.DocumentToBeDestroyed -= new Bricscad.ApplicationServices.DocumentCollectionEventHandler(this.DocumentToBeDestroyedEventHandler);

                    this.HandlersEnabled = false;
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        /// <summary>
        /// eventhandler for DocmentCreated Event
        /// </summary>
        private void DocumentCreatedEventHandler(object sender, DocumentCollectionEventArgs e)
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");
            try
            {
                // Runs before the new document's manager is added; if it throws, the catch skips
                // the Add and that document gets no CommandEventManager.
                CheckSettings.CheckDoc4DralavikSupportLayer(OnlyInfo: true);

                GlobalFunctions.LogAndPrint(e.Document.Name + " created");

                this.m_CmdEventHandlers.Add(new CommandEventManager(e.Document));
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        /// <summary>
        /// eventhandler for DocmentBecameCurrent Event
        /// Occurs after the document has become the active document.
        /// </summary>
        private void DocumentBecameCurrentEventHandler(object sender, DocumentCollectionEventArgs e)
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            // The null-conditional operator lets logging go on, writing just " activated", when no
            // document is supplied.
            GlobalFunctions.LogAndPrint(e.Document?.Name + " activated");

            try
            {
                CheckSettings.CheckDoc4DralavikSupportLayer(OnlyInfo: true);
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        /// <summary>
        /// eventhandler for DocmentToBeDestroyed Event
        /// </summary>
        private void DocumentToBeDestroyedEventHandler(object sender, DocumentCollectionEventArgs e)
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            GlobalFunctions.LogAndPrint(e.Document?.Name + "  will be destroyed");
            try
            {
                // Walks backward so that RemoveAt(i) only shifts entries already visited. For
                // example, with managers for A, B, A and A being destroyed, index 2 and then index
                // 0 are removed, leaving B.
                for (int i = this.m_CmdEventHandlers.Count - 1; i >= 0; i += -1)
                {
                    if (this.m_CmdEventHandlers[i].Document == e.Document)
                    {
                        // Disabling first detaches CommandWillStart and any pending exit handlers
                        // before the manager is dropped from the list.
                        this.m_CmdEventHandlers[i].DisableEventHandling();
                        this.m_CmdEventHandlers.RemoveAt(i);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }
        }

        #endregion eventhandling
    }
}
