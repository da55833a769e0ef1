/*
 * Wraps one AutoCAD transaction, optionally together with a document lock, in a disposable object.
 * Create(Document, bool) locks the document unless read-only, starts a standard transaction and
 * counts it in NumOpenTrans. Create(Database) starts an open/close transaction and takes no lock.
 * The GetObject overloads, GetAllObjects, AddNewlyCreatedDBObject and AppendEntityToModelSpace all
 * forward to the active transaction. Commit or Abort ends that transaction explicitly. Dispose
 * releases cached records, commits a transaction that was neither committed nor aborted, and
 * releases the lock last, so callers use the object inside a using block.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

using System;

namespace DRALAVIK.AutoCAD.Plugin
{
    public class DatabaseAccess : IDisposable
    {
        /// <summary>
        /// Process-wide counter shared by all instances. Create(Document, bool) increments it after
        /// starting a transaction, and each commit or abort made through this class decrements it.
        /// </summary>
        private static int NumOpenTrans = 0;

        private Document document = null;
        private DocumentLock documentLock = null;

        private Database database = null;
        public Database Database
        {
            get { return database; }
        }

        private Transaction transaction = null;
        /// <summary>
        /// Falls back to the transaction manager's TopTransaction when the field is null, for
        /// example after Commit or Abort has cleared it. The forwarding methods then act on that
        /// transaction, and if no transaction is open the getter throws.
        /// </summary>
        private Transaction Transaction
        {
            get
            {
                if (transaction == null)
                {
                    transaction = database.TransactionManager.TopTransaction;
                    if (transaction == null)
                        throw new Exception("database.TransactionManager.TopTransaction is null!!! ");
                }
                return transaction;
            }
            // Setting the property also records whether the transaction is an
            // OpenCloseTransaction. A null value leaves that flag unchanged.
            set
            {
                transaction = value;
                if (transaction != null)
                {
                    isOpenCloseTransaction = transaction is OpenCloseTransaction;
                }
            }
        }
        /// <summary>
        /// True only for an instance created from a document with isReadonly set, because then a
        /// document is stored but no lock is taken. Instances created from a Database report false.
        /// </summary>
        public bool IsReadOnly { get => document != null && documentLock == null; }

        private bool isOpenCloseTransaction = false;

        /// <summary>
        /// These two flags stop DisposeTransaction from committing a transaction that Commit or
        /// Abort has already ended.
        /// </summary>
        private bool IsCommited { get; set; } = false;
        private bool IsAborted { get; set; } = false;

        /// <summary>
        /// Cached by AppendEntityToModelSpace, so repeated appends open the block table and the
        /// model space only once per transaction. DisposeRecords clears the cache.
        /// </summary>
        private BlockTable blockTableModelSpace = null;

        private BlockTableRecord blockTableRecordModelSpace = null;

        /// <summary>
        /// Private, so instances come only from the Create factories, which fill the fields and
        /// start the transaction.
        /// </summary>
        private DatabaseAccess() { }

        /// <summary>
        ///  Start a standard transaction used for 
        ///  creating, erasing, or altering database content.
        /// </summary>
        public static DatabaseAccess Create(Autodesk.AutoCAD.ApplicationServices.Document Document, bool isReadonly)
        {
            DatabaseAccess dbx = new DatabaseAccess();
            // Any failure while locking or starting the transaction disposes what was acquired so
            // far, such as a lock taken before StartTransaction failed, and then rethrows.
            try
            {
                dbx.document = Document;
                if (!isReadonly)
                {
                    // Read-only access skips the lock and leaves documentLock null, which
                    // IsReadOnly relies on.
                    dbx.documentLock = dbx.document?.LockDocument();
                }
                dbx.database = dbx.document.Database;
                var transact = dbx.database.TransactionManager.StartTransaction();
                dbx.Transaction = transact;
                NumOpenTrans++;
            }
            catch
            {
                dbx.Dispose();
                throw;
            }
            return dbx;
        }

        /// <summary>
        /// Start an open/close transaction used for 
        /// checking database content or 
        /// altering non-graphical data (such as extension dictionaries)
        /// </summary>
        public static DatabaseAccess Create(Database database)
        {
            DatabaseAccess dbx = new DatabaseAccess();
            try
            {
                dbx.database = database;
                // This variant takes no document lock and leaves NumOpenTrans unchanged.
                dbx.Transaction = dbx.database.TransactionManager.StartOpenCloseTransaction();
            }
            catch
            {
                dbx.Dispose();
                throw;
            }
            return dbx;
        }

        /// <summary>
        /// Disposes the cached model-space records before their transaction ends. Each field is set
        /// to null afterwards, so repeated calls do nothing further.
        /// </summary>
        private void DisposeRecords()
        {
            if (null != blockTableRecordModelSpace)
            {
                if (!blockTableRecordModelSpace.IsDisposed)
                {
                    blockTableRecordModelSpace.Dispose();
                }
                blockTableRecordModelSpace = null;
            }

            if (null != blockTableModelSpace)
            {
                if (!blockTableModelSpace.IsDisposed)
                {
                    blockTableModelSpace.Dispose();
                }
                blockTableModelSpace = null;
            }
        }

        /// <summary>
        /// A transaction that is still active here gets committed. Disposing without calling Abort
        /// therefore keeps every change made through this instance.
        /// </summary>
        private void DisposeTransaction()
        {
            if (null != transaction)
            {
                if (!transaction.IsDisposed)
                {
                    if (!IsCommited && !IsAborted)
                    {
                        transaction.Commit();
                        IsCommited = true;
                        NumOpenTrans--;
                    }
                    transaction.Dispose();
                }
                transaction = null;
            }
        }

        private void DisposeDockumentLock()
        {
            if (documentLock != null)
            {
                documentLock.Dispose();
                documentLock = null;
            }
        }

        /// <summary>
        ///  This method also ends the edit session 
        /// which means that the locks on the drawing are removed.
        /// </summary>
        public void Dispose()
        {
            // Order matters: the records are released before their transaction, and the
            // transaction is committed and disposed while the document lock is still held.
            DisposeRecords();
            DisposeTransaction();
            DisposeDockumentLock();
        }

        public void Commit()
        {
            if (transaction != null)
            {
                // After committing, the instance no longer owns a transaction, so later GetObject
                // calls fall back to TopTransaction.
                transaction.Commit();
                IsCommited = true;
                NumOpenTrans--;
                DisposeRecords();
                DisposeTransaction();
            }
        }

        public void Abort()
        {
            if (transaction != null)
            {
                // Abort discards the changes. The following DisposeTransaction sees IsAborted and
                // only disposes the transaction.
                transaction.Abort();
                IsAborted = true;
                NumOpenTrans--;
                DisposeRecords();
                DisposeTransaction();
            }
        }

        // A wrapper to the Transaction.GetObject(), for reading
        public DBObject GetObject(ObjectId id) => GetObject(id, OpenMode.ForRead);

        // A wrapper to the Transaction.GetObject()
        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return Transaction.GetObject(id, mode);
        }

        // An addIn to the Transaction.GetObject()
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            return Transaction.GetObject(id, mode, openErased);
        }

        // An addIn to the Transaction.GetObject()
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            return Transaction.GetObject(id, mode, openErased, forceOpenOnLockedLayer);
        }

        // Another convenience
        public DBObjectCollection GetAllObjects()
        {
            return Transaction.GetAllObjects();
        }

        // Another convenience
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            Transaction.AddNewlyCreatedDBObject(obj, add);
        }


        /// <summary>
        /// On first use, opens the block table for read and the model space record for write, then
        /// appends the entity and returns its new ObjectId. The entity is not added to the
        /// transaction here, so callers pair this with AddNewlyCreatedDBObject.
        /// </summary>
        public ObjectId AppendEntityToModelSpace(Entity entity)
        {
            if (blockTableModelSpace == null)
            {
                blockTableModelSpace = Transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
            }
            if (blockTableRecordModelSpace == null)
            {
                blockTableRecordModelSpace = Transaction.GetObject(blockTableModelSpace[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
            }

            return blockTableRecordModelSpace.AppendEntity(entity);
        }
    }
}
