/*
 * Opens the model space of a drawing for writing inside one transaction and exposes the few
 * transaction calls needed to add and read objects. A constructor locks the document when there is
 * one, starts the transaction and opens the block table and the model-space record. Commit must be
 * called before Dispose for changes to be kept, since disposing an uncommitted AutoCAD transaction
 * aborts it.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace DRALAVIK.AutoCAD.Painter
{
    class ModelSpace : IDisposable
    {
        private readonly Document acDoc;
        private DocumentLock acDocloc = null;
        private BlockTable acBlkTbl;
        private BlockTableRecord acBlkTblRec;
        private Transaction acTrans;
        public Database DB { get; private set; }
        /// <summary>
        /// With no document argument the active document is used; if there is none, the working
        /// database and an open-close transaction are used and no lock is taken.
        /// </summary>
        public ModelSpace( Document doc = null )
        {
            if (doc is null) doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            acDoc = doc;
            acDocloc = acDoc?.LockDocument();
            DB = acDoc?.Database ?? HostApplicationServices.WorkingDatabase;
            acTrans = acDoc is not null
                    ? DB.TransactionManager.StartTransaction()
                    : DB.TransactionManager.StartOpenCloseTransaction();
            acBlkTbl = (BlockTable)acTrans.GetObject( DB.BlockTableId, OpenMode.ForRead );
            acBlkTblRec = (BlockTableRecord)acTrans.GetObject( acBlkTbl[ BlockTableRecord.ModelSpace ], OpenMode.ForWrite );
        }
        /// <summary>
        /// For a database without a document: no lock, open-close transaction.
        /// </summary>
        public ModelSpace( Database database )
        {
            acDoc = null;
            acDocloc = null;
            DB = database;
            acTrans = DB.TransactionManager.StartOpenCloseTransaction();
            acBlkTbl = (BlockTable)acTrans.GetObject( DB.BlockTableId, OpenMode.ForRead );
            acBlkTblRec = (BlockTableRecord)acTrans.GetObject( acBlkTbl[ BlockTableRecord.ModelSpace ], OpenMode.ForWrite );
        }
        /// <summary>
        /// Releases in reverse order of acquisition, so the document lock is dropped only after the
        /// transaction has ended; a second call does nothing because each field is set to null.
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
            if (acDocloc is not null)
            {
                acDocloc.Dispose();
                acDocloc = null;
            }
        }
        public void Commit() => acTrans?.Commit();
        public DBObject GetObject( ObjectId id, OpenMode mode ) => acTrans.GetObject( id, mode );
        public DBObject GetObject( ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer ) => acTrans.GetObject( id, mode, openErased, forceOpenOnLockedLayer );
        public void AddNewlyCreatedDBObject( DBObject obj, bool add ) => acTrans.AddNewlyCreatedDBObject( obj, add );
        /// <summary>
        /// Appends to model space only; the new entity still needs AddNewlyCreatedDBObject(entity,
        /// true) to be tracked by the transaction.
        /// </summary>
        public ObjectId AppendEntity( Entity entity ) => acBlkTblRec.AppendEntity( entity );
    }
}
