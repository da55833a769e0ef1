/*
 * Records, while attached to one database, which erased objects are supports produced by
 * LICAD_OLE. The constructor subscribes to Database.ObjectErased. For each erase, the handler
 * reads the object's extension data. When that data carries a non-empty Hangermark and a SupGenBy
 * equal to LICAD_OLE, the handler appends the object id and hanger mark to DeletedSupports.
 * CommandEventManager creates one instance per ERASE or MOVE, reads DeletedSupports and MovedPipes
 * when the command ends, then calls DisableEventHandling.
 */
using System;
using System.Collections.Generic;

using Bricscad.ApplicationServices;

using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace DRALAVIK.BricsCAD.Plugin.AppExtension
{
    public class ObjectEventManager
    {
        /// <summary>
        /// Both properties return the live lists rather than copies, so a reader also sees entries
        /// added later.
        /// </summary>
        public IEnumerable<KeyValuePair<ObjectId, string>> DeletedSupports { get => this.m_DeletedOids; }
        /// <summary>
        /// The key is the pipe id; the tuple holds the support id, the port object and the
        /// displacement, in the order CommandEventManager.MoveSupport takes them.
        /// </summary>
        public IEnumerable<KeyValuePair<ObjectId, Tuple<ObjectId, object, Vector3d>>> MovedPipes { get => this.m_MovedOids; }

        private readonly Database m_db = null;

        public ObjectEventManager(Database dbToUse)
        {
            var me = System.Reflection.MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + me + " started");

            this.m_db = dbToUse;
            this.EnableEventHandling();
        }

        #region eventhandling

        /// <summary>
        /// Set before subscribing or unsubscribing, so a second enable or disable in a row does
        /// nothing.
        /// </summary>
        private bool HandlersActive;

        public void EnableEventHandling()
        {
            string me = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + me + " started");

            if (this.HandlersActive == false)
            {
                this.HandlersActive = true;

                try
                {
                    this.m_db.ObjectErased += new ObjectErasedEventHandler(this.ObjectErasedEventHandler);
                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogAndPrint(ex);
                }
            }
        }

        public void DisableEventHandling()
        {
            string me = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + me + " started");

            if (this.HandlersActive == true)
            {
                this.HandlersActive = false;

                try
                {
                    this.m_db.ObjectErased -= new ObjectErasedEventHandler(this.ObjectErasedEventHandler);
                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogAndPrint(ex);
                }
            }
        }

        private readonly List<KeyValuePair<ObjectId, string>> m_DeletedOids = new List<KeyValuePair<ObjectId, string>>();
        private readonly List<KeyValuePair<ObjectId, Tuple<ObjectId, object, Vector3d>>> m_MovedOids = new List<KeyValuePair<ObjectId, Tuple<ObjectId, object, Vector3d>>>();

        private void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e)
        {
            string ActualMethod = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(this.ToString() + "." + ActualMethod + " started");

            // Erased is false when the event reports an unerase; such events are only logged and
            // do not remove earlier entries.
            if (e.Erased)    // object is erased (and not unerased)
            {
                GlobalFunctions.LogAndPrint(e.DBObject.GetRXClass().ToString() + " is being erased");

                ResultBuffer data = null;
                try
                {
                    using (var dba = DatabaseAccess.Create(e.DBObject.Database))
                    {
                        // A null result means the object carries no extension data, and the object
                        // is ignored.
                        data = XData.GetExtensionData(dba, e.DBObject);
                        if (data != null)
                        {
                            // Missing values become empty strings, so the checks below never see
                            // null.
                            var hanM = XData.GetSupportValue(data, DxfCode.ExtendedDataAsciiString, "Hangermark")?.ToString() ?? string.Empty;
                            var supGenBy = XData.GetSupportValue(data, DxfCode.ExtendedDataAsciiString, key: "SupGenBy")?.ToString() ?? string.Empty;
                            // string.Equals is ordinal and case-sensitive here: Hangermark "H12"
                            // with SupGenBy "licad_ole" is not recorded.
                            if (!string.IsNullOrEmpty(hanM) && supGenBy.Equals("LICAD_OLE"))
                            {
                                this.m_DeletedOids.Add(new KeyValuePair<ObjectId, string>(e.DBObject.ObjectId, hanM));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    GlobalFunctions.LogAndPrint(ex);
                }
            }
            else
            {
                // object is being unerased !
                GlobalFunctions.LogAndPrint(e.DBObject.GetRXClass().ToString() + " is being unerased !!!");
            }
        }

        #endregion eventhandling
    }
}
