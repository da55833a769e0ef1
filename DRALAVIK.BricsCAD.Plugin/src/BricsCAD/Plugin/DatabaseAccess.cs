/*
 * Wraps one database transaction, and for documents an optional document lock, in a disposable
 * object. Create(Document, isReadonly) locks the document unless read-only and starts a regular
 * transaction. Create(Database) starts an open-close transaction without a lock. Callers work
 * through the wrapper and then Commit or Abort. Dispose commits any transaction that was neither
 * committed nor aborted, so leaving a using block without Abort keeps the changes. Teardown runs
 * records, then transaction, then lock, so the lock is still held while that commit writes.
 */
using Bricscad.ApplicationServices;
using System;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;

namespace DRALAVIK.BricsCAD.Plugin
{
	public class DatabaseAccess : IDisposable
	{
		private Document document = null;
		private DocumentLock documentLock = null;
		private Database database = null;
		private Transaction transaction = null;
		private bool isOpenCloseTransaction = false;

		/// <summary>
		/// Shared by all instances: incremented when Create(Document, ...) starts a transaction and
		/// decremented on each commit or abort.
		/// </summary>
		static int NumOpenTrans = 0;

		private bool IsCommited { get;set; } = false;
		private bool IsAborted { get; set; } = false;
		
		public Database Database { get { return database; } }

		/// <summary>
		/// When the field is null, as after Commit or Abort, the getter falls back to the
		/// database's current top transaction and throws if there is none.
		/// </summary>
		private Transaction Transaction 
		{
			get
			{
				if (transaction == null)
				{
					transaction = database.TransactionManager.TopTransaction;
					if (transaction == null)
						throw new System.Exception("database.TransactionManager.TopTransaction is null!!! ");
				}
				return transaction;
			}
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
		/// True only for an instance made from a Document with isReadonly set, since it has a
		/// document but took no lock; the Database overload has no document, so it gives false.
		/// </summary>
		public bool IsReadOnly { get { return document != null && documentLock == null; } }

		DatabaseAccess() { }

		public static DatabaseAccess Create(Document Document, bool isReadonly)
		{
			DatabaseAccess dbAccess = new DatabaseAccess();
			try
			{
				dbAccess.document = Document;
				if (!isReadonly)
				{
					// Lock the document before you modify it.
					dbAccess.documentLock = dbAccess.document?.LockDocument();
				}
				dbAccess.database = dbAccess.document.Database;

				// The lock is taken before the transaction starts; if either step throws, Dispose
				// releases whatever was acquired and the exception is rethrown.
				Transaction trans = dbAccess.database.TransactionManager.StartTransaction();
				dbAccess.Transaction = trans;
				NumOpenTrans++;
			}
			catch
			{
				dbAccess.Dispose();
				throw;
			}
			return dbAccess;
		}
		public static DatabaseAccess Create(Database database)
		{
			DatabaseAccess dbAccess = new DatabaseAccess();
			try
			{
				dbAccess.database = database;

				dbAccess.Transaction = dbAccess.database.TransactionManager.StartOpenCloseTransaction();
			}
			catch
			{
				dbAccess.Dispose();
				throw;
			}
			return dbAccess;
		}

		/// <summary>
		/// The model space table and record are opened once per transaction and cached;
		/// DisposeRecords clears them at commit or abort, so the next append reopens them.
		/// </summary>
		BlockTable blockTableModelSpace = null;
		BlockTableRecord blockTableRecordModelSpace = null;

		void DisposeRecords()
		{
			// Record(s)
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
		void DisposeTransaction()
		{
			// Transaction
			if (null != transaction)
			{
				if (!transaction.IsDisposed)
				{
					// A transaction not yet ended is committed here, not aborted, and the counter
					// is decremented here rather than in Commit.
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
		void DisposeDockumentLock()
		{
			if (documentLock != null)
			{
				documentLock.Dispose();
				documentLock = null;
			}
		}

		public void Dispose()
		{
			DisposeRecords();
			DisposeTransaction();
			DisposeDockumentLock();
		}
		/// <summary>
		/// IsCommited is set before DisposeTransaction, so that call only disposes and does not
		/// commit again; the document lock stays held until Dispose.
		/// </summary>
		public void Commit()
		{
			if (transaction != null)
			{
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
				transaction.Abort();
				IsAborted = true;
				NumOpenTrans--;

				DisposeRecords();
				DisposeTransaction();
			}
		}

		public DBObject GetObject(ObjectId id, OpenMode mode)
		{
			return Transaction.GetObject(id, mode);
		}
		public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
		{
			return Transaction.GetObject(id, mode, openErased);
		}
		public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
		{
			return Transaction.GetObject(id, mode, openErased, forceOpenOnLockedLayer);
		}
		public DBObjectCollection GetAllObjects()
		{
			return Transaction.GetAllObjects();
		}
		public void AddNewlyCreatedDBObject(DBObject obj, bool add)
		{
			Transaction.AddNewlyCreatedDBObject(obj, add);
		}

		/// <summary>
		/// The entity is appended but not registered with the transaction; that is left to
		/// AddNewlyCreatedDBObject.
		/// </summary>
		public ObjectId AppendEntityToModelSpace(Entity entity)
		{
			if (blockTableModelSpace == null)
			{
				blockTableModelSpace = Transaction.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;
			}
			if (blockTableRecordModelSpace == null)
			{
				blockTableRecordModelSpace = Transaction.GetObject(blockTableModelSpace[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
			}
			return blockTableRecordModelSpace.AppendEntity(entity);
		}
	}
}
