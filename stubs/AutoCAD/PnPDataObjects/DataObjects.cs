// Stand-in for Plant 3D's API (Autodesk.ProcessPower.DataObjects): only the members this product calls.
using System;
using System.Collections.Generic;

namespace Autodesk.ProcessPower.DataObjects
{
    public enum PnPCompletionStatus { Success = 0, RowNotFound = 1, DuplicatedRelationshipInsertionException = 2 }

    public class PnPException : Exception
    {
        public PnPException(PnPCompletionStatus errorCode, string message) : base(message) { ErrorCode = errorCode; }
        public PnPCompletionStatus ErrorCode { get; }
    }

    public class PnPRowIdArray
    {
        private readonly List<int> rows;
        public PnPRowIdArray(IEnumerable<int> rows) { this.rows = new List<int>(rows); }
        public int Count => rows.Count;
        public List<int>.Enumerator GetEnumerator() => rows.GetEnumerator();
    }
}
