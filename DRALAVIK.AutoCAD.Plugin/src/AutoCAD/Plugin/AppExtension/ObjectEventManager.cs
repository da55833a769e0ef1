/*
 * Watches one AutoCAD database for erased, opened-for-modify and modified objects, and collects
 * two lists for other code to read. When an object derived from DRALAVIK_Support is erased, the
 * extension data on its symbol is read, and the id is recorded with its Hangermark if SupGenBy
 * equals "LICAD_OLE". For a pipe, the opened-for-modify event stores its start point and the
 * support connected to it through a route-prefixed port. The modified event that follows stores
 * the new start point. The two halves meet in dicMoved, keyed by pipe id, so the opened call has
 * to come first. A non-zero move with a found support is added to MovedPipes, and this class only
 * ever adds to either list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PnP3dObjects;

using DRALAVIK.AutoCAD.Plugin.SupportClasses;

namespace DRALAVIK.AutoCAD.Plugin.AppExtension; 

/// <summary>
/// A class to handle observed events of AutoCAD database objects
/// </summary>
public class ObjectEventManager
{
    /// <summary>
    /// Set once by the constructor; every subscribe and unsubscribe call goes to this database.
    /// </summary>
    private readonly Database m_db = null;
    /// <summary>
    /// Guards against subscribing twice. Enable and Disable each only act when the flag has the
    /// opposite value, so repeated calls to either do nothing.
    /// </summary>
    private bool HandlersActive = false;
    /// <summary>
    /// Pairs of erased support id and its Hangermark. An unerase does not remove an entry.
    /// </summary>
    private readonly List<KeyValuePair<ObjectId, string>> m_DeletedOids = new();
    public IEnumerable<KeyValuePair<ObjectId, string>> DeletedSupports => m_DeletedOids;

    /// <summary>
    /// Per-pipe scratch state between the two events of one edit. From comes from opened-for-modify
    /// and To from modified, and a vector is computed only once both are set.
    /// </summary>
    private class MoveData
    {
        public Point3d? From;
        public Point3d? To;
        public ObjectId Support;
        public Port Port;
        public MoveData()
        {
            From = null;
            To = null;
            Support = ObjectId.Null;
            Port = null;
        }
    }

    /// <summary>
    /// Value is (support id, port as object, displacement To minus From). Example: a start point
    /// moving from (0,0,0) to (100,0,0) gives the vector (100,0,0).
    /// </summary>
    private readonly List<KeyValuePair<ObjectId, Tuple<ObjectId, object, Vector3d>>> m_MovedOids = new();
    public IEnumerable<KeyValuePair<ObjectId, Tuple<ObjectId, object, Vector3d>>> MovedPipes => m_MovedOids;

    /// <summary>
    /// Holds at most one MoveData per pipe id. An entry is removed when no support is found, or
    /// once both points are known.
    /// </summary>
    private readonly Dictionary<ObjectId, MoveData> dicMoved = new();


    /// <summary>
    /// Creates a new manager
    /// </summary>
    /// <param name="dbToUse"></param>
    public ObjectEventManager(Database dbToUse)
    {
        string name = MethodBase.GetCurrentMethod().Name;
        GlobalFunctions.LogAndPrint(ToString() + "." + name + " started");
        m_db = dbToUse;
        // The manager starts listening as soon as it is built, so no separate Enable call is
        // needed.
        EnableEventHandling();
    }

    /// <summary>
    /// Enables event handling
    /// </summary>
    public void EnableEventHandling()
    {
        string name = MethodBase.GetCurrentMethod().Name;
        GlobalFunctions.LogAndPrint(ToString() + "." + name + " started");
        if (!HandlersActive)
        {
            HandlersActive = true;
            try
            {
                m_db.ObjectErased += new ObjectErasedEventHandler(ObjectErasedEventHandler);
                m_db.ObjectOpenedForModify += new ObjectEventHandler(ObjectOpenedForModifyEventHandler);
                m_db.ObjectModified += new ObjectEventHandler(ObjectModifiedEventHandler);
            }
            catch (System.Exception exc)
            {
                GlobalFunctions.LogAndPrint(exc);
            }
        }
    }

    /// <summary>
    /// Disables event handling
    /// </summary>
    public void DisableEventHandling()
    {
        string name = MethodBase.GetCurrentMethod().Name;
        GlobalFunctions.LogAndPrint(ToString() + "." + name + " started");
        if (HandlersActive)
        {
            HandlersActive = false;
            try
            {
                // Removing works with new delegate instances because delegates compare equal when
                // they have the same target and method.
                m_db.ObjectErased -= new ObjectErasedEventHandler(ObjectErasedEventHandler);
                m_db.ObjectModified -= new ObjectEventHandler(ObjectModifiedEventHandler);
                m_db.ObjectOpenedForModify -= new ObjectEventHandler(ObjectOpenedForModifyEventHandler);
            }
            catch (System.Exception exc)
            {
                GlobalFunctions.LogAndPrint(exc);
            }
        }
    }


    // Triggered by event that database object is erased or unerased
    private void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e)
    {
        string name = MethodBase.GetCurrentMethod().Name;
        GlobalFunctions.LogAndPrint(ToString() + "." + name + " started");
        if (e.Erased)
        {
            GlobalFunctions.LogAndPrint(e.DBObject.GetRXClass().ToString() + " is being erased");
            ResultBuffer rb = null;
            try
            {
                // Matches by RX class derivation, so classes derived from DRALAVIK_Support also
                // qualify.
                if (e.DBObject.GetRXClass().IsDerivedFrom(RXObject.GetClass(typeof(DRALAVIK_Support))))
                {
                    Autodesk.ProcessPower.PnP3dObjects.Support dralavik = (e.DBObject as Autodesk.ProcessPower.PnP3dObjects.Support);
                    if (dralavik != null)
                    {
                        using (DatabaseAccess dba = DatabaseAccess.Create(e.DBObject.Database))
                        {
                            // The extension data is read from the support's symbol object, not
                            // from the erased support itself.
                            using (DBObject dbo = dba.GetObject(dralavik.SymbolId, OpenMode.ForRead))
                            {
                                rb = XData.GetExtensionData(dba, dbo);
                            }
                        }
                    }
                }
                if (rb != null)
                {
                    // A missing value becomes an empty string. A missing mark skips the entry, and
                    // a missing SupGenBy fails the exact, case-sensitive "LICAD_OLE" comparison.
                    string mark = XData.GetSupportValue(rb, DxfCode.ExtendedDataAsciiString, "Hangermark")?.ToString() ?? string.Empty;
                    string genby = XData.GetSupportValue(rb, DxfCode.ExtendedDataAsciiString, "SupGenBy")?.ToString() ?? string.Empty;
                    if (!string.IsNullOrEmpty(mark) && genby.Equals("LICAD_OLE"))
                    {
                        m_DeletedOids.Add(new KeyValuePair<ObjectId, string>(e.DBObject.ObjectId, mark));
                    }
                }

            }
            catch (System.Exception exception)
            {
                GlobalFunctions.LogAndPrint(exception);
            }
        }
        else
        {
            // Only logged; an id recorded at the earlier erase stays in m_DeletedOids.
            GlobalFunctions.LogAndPrint(e.DBObject.GetRXClass().ToString() + " is being unerased !!!");
        }
    }

    /// <summary>
    /// Returns the first connected, non-erased object that derives from DRALAVIK_Support and is
    /// reached through a route-prefixed port, or null. The caller owns the returned object, and
    /// every other object opened here is disposed.
    /// </summary>
    private static Autodesk.ProcessPower.PnP3dObjects.Support GetDralavikSupportFromPipe(DatabaseAccess dba, Pipe pipe)
    {
        using (ConnectionManager cm = new())
        {
            ConnectionCollection connections = cm.GetConnections(pipe);
            foreach (object con in connections)
            {
                ObjectId otherEnd = ObjectId.Null;
                string voPrefix = BlockGroupPlant3DSingleton.RoutePortPrefix();

                if (con is Connection c)
                {
                    // The port on the far side must carry the route prefix. If the pipe is
                    // ObjectId1, Port2 is checked and ObjectId2 is taken; otherwise the reverse.
                    // Connections that match neither way leave otherEnd null and are skipped.
                    if (c.ObjectId1.Equals(pipe.ObjectId) && c.Port2.Name.StartsWith(voPrefix, StringComparison.InvariantCultureIgnoreCase))
                    {
                        otherEnd = c.ObjectId2;
                    }
                    else if (c.ObjectId2.Equals(pipe.ObjectId) && c.Port1.Name.StartsWith(voPrefix, StringComparison.InvariantCultureIgnoreCase))
                    {
                        otherEnd = c.ObjectId1;
                    }
                }
                if (!otherEnd.IsNull && !otherEnd.IsErased)
                {
                    DBObject obj = dba.GetObject(otherEnd, OpenMode.ForRead);
                    if (obj.GetRXClass().IsDerivedFrom(RXObject.GetClass(typeof(DRALAVIK_Support))))
                    {
                        return obj as Autodesk.ProcessPower.PnP3dObjects.Support;
                    }
                    // Objects that are not supports are disposed at once. Only the returned
                    // support stays open.
                    obj.Dispose();
                }
            }
            return null;
        }
    }

    private void PipeModified(Pipe pipe, bool before)
    {
        string name = MethodBase.GetCurrentMethod().Name;
        GlobalFunctions.LogAndPrint(ToString() + "." + name + " started");

        // Gets the pipe's entry or creates one, so the before and after calls share the same
        // MoveData.
        if (!dicMoved.TryGetValue(pipe.ObjectId, out MoveData d))
        {
            dicMoved.Add(pipe.ObjectId, d = new MoveData());
        }
        if (before)
        {
            // Only the start point is compared, so an edit that leaves the start point in place
            // yields a zero vector and records nothing.
            d.From = pipe.StartPoint;

            using (DatabaseAccess dba = DatabaseAccess.Create(pipe.Database))
            {
                using (Autodesk.ProcessPower.PnP3dObjects.Support dralavik = GetDralavikSupportFromPipe(dba, pipe))
                {
                    if (dralavik == null)
                    {
                        // Without a support there is nothing to record, so the entry is dropped
                        // and the method returns before any vector check.
                        CleanUpMoveData(pipe.ObjectId);
                        return;
                    }
                    d.Support = dralavik.ObjectId;
                    string voPrefix = BlockGroupPlant3DSingleton.RoutePortPrefix();
                    PortCollection ports = dralavik.GetPorts(PortType.All);
                    foreach (Port p in ports)
                    {
                        if (p.Name.StartsWith(voPrefix, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Keeps the first port on the support whose name starts with the route
                            // prefix; Port stays null if none does.
                            d.Port = p;
                            break;
                        }
                    }
                    dba.Abort();
                }
            }
        }
        else
        {
            d.To = pipe.StartPoint;
        }

        // Both points are present only after a before call followed by an after call for the same
        // pipe.
        if (d.From.HasValue && d.To.HasValue)
        {
            Vector3d v = d.To.Value - d.From.Value;
            // A zero-length move is not recorded, but the entry is still cleaned up below.
            if (!v.IsZeroLength())
            {
                if (!d.Support.IsNull)
                {
                    m_MovedOids.Add(new KeyValuePair<ObjectId, Tuple<ObjectId, object, Vector3d>>(pipe.ObjectId, new Tuple<ObjectId, object, Vector3d>(d.Support, d.Port, v)));
                }
            }
            // Removed whether or not a move was recorded, so the next edit of this pipe starts
            // with a fresh MoveData.
            CleanUpMoveData(pipe.ObjectId);
        }
    }

    private void CleanUpMoveData(ObjectId oid)
    {
        dicMoved.Remove(oid);
    }

    private void ObjectOpenedForModifyEventHandler(object sender, ObjectEventArgs e)
    {
        // Only Pipe objects are tracked; every other modified object is ignored by both handlers.
        if (e.DBObject is Autodesk.ProcessPower.PnP3dObjects.Pipe pipe)
        {
            PipeModified(pipe, true);
        }
    }

    private void ObjectModifiedEventHandler(object sender, ObjectEventArgs e)
    {
        if (e.DBObject is Autodesk.ProcessPower.PnP3dObjects.Pipe pipe)
        {
            PipeModified(pipe, false);
        }
    }
}
