/*
 * Opens a drawing's model space for writing inside one transaction and exposes the transaction's
 * object access and entity appending. One constructor locks the given or active document and
 * starts a regular transaction; the other takes a bare database and starts an open-close
 * transaction without a lock. Nothing is kept unless Commit is called before Dispose, which
 * releases the block table record, block table, transaction and lock in that order.
 */
using System;
using Bricscad.ApplicationServices;
using Teigha.DatabaseServices;
using Teigha.Runtime;

namespace DRALAVIK.BricsCAD.Painter
{
  /// <summary>
  /// A wrapper class to hide the complexity of opening a database with a lock on it, a transaction and opening a transaction table record for editing.
  /// </summary>
  internal class ModelSpace : IDisposable
  {
    public Database DB { get; private set; }
    private readonly Document acDoc;
    private DocumentLock? acDocloc = null;
    private Transaction? acTrans;
    private BlockTable? acBlkTbl;
    private BlockTableRecord? acBlkTblRec;

    public ModelSpace(Document? doc = null)
    {
      // With no document at all, acDoc stays null, no lock is taken and the working database is
      // used with an open-close transaction.
      doc ??= Application.DocumentManager.MdiActiveDocument;
      acDoc = doc;
      acDocloc = acDoc?.LockDocument();
      DB = acDoc?.Database ?? HostApplicationServices.WorkingDatabase;
      acTrans = (acDoc != null)
                ? DB.TransactionManager.StartTransaction()
                : DB.TransactionManager.StartOpenCloseTransaction();
      acBlkTbl = acTrans.GetObject(DB.BlockTableId, OpenMode.ForRead) as BlockTable;
      // The model space record is opened for write so AppendEntity can add to it without upgrading
      // later.
      acBlkTblRec = acTrans.GetObject(acBlkTbl![BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
    }

    public ModelSpace(Database database)
    {
      acDoc = null;
      acDocloc = null;
      DB = database;
      acTrans = DB.TransactionManager.StartOpenCloseTransaction();
      acBlkTbl = acTrans.GetObject(DB.BlockTableId, OpenMode.ForRead) as BlockTable;
      acBlkTblRec = acTrans.GetObject(acBlkTbl![BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
    }

    /// <summary>
    /// A second Dispose finds every field null and does nothing.
    /// </summary>
    public void Dispose()
    {
      if (null != acBlkTblRec)
      {
        if (!acBlkTblRec.IsDisposed)
        {
          acBlkTblRec.Dispose();
        }
        acBlkTblRec = null;
      }
      if (null != acBlkTbl)
      {
        if (!acBlkTbl.IsDisposed)
        {
          acBlkTbl.Dispose();
        }
        acBlkTbl = null;
      }
      if (null != acTrans)
      {
        if (!acTrans.IsDisposed)
        {
          acTrans.Dispose();
        }
        acTrans = null;
      }
      if (acDocloc != null)
      {
        acDocloc.Dispose();
        acDocloc = null;
      }
    }

    public void Commit()
    {
      acTrans?.Commit();
    }

    public DBObject GetObject(ObjectId id, OpenMode mode)
    {
      return acTrans!.GetObject(id, mode);
    }

    public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
    {
      return acTrans!.GetObject(id, mode, openErased, forceOpenOnLockedLayer);
    }

    public void AddNewlyCreatedDBObject(DBObject obj, bool add)
    {
      acTrans!.AddNewlyCreatedDBObject(obj, add);
    }

    public ObjectId AppendEntity(Entity entity)
    {
      return acBlkTblRec!.AppendEntity(entity);
    }
  }
}
