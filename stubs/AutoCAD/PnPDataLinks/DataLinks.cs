// Stand-in for Plant 3D's API (Autodesk.ProcessPower.DataLinks): the project's data table of drawing objects,
// kept in memory, with only the members this product calls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataLinks
{
    public class DLException : Exception
    {
        public DLException(string message, Exception inner) : base(message, inner) { }
    }

    public class DataLinksManager
    {
        private readonly Dictionary<ObjectId, int> rowOfObject = new Dictionary<ObjectId, int>();
        private readonly Dictionary<int, Dictionary<string, string>> rows = new Dictionary<int, Dictionary<string, string>>();
        private readonly List<(string type, string role1, int row1, string role2, int row2)> relations = new List<(string, string, int, string, int)>();
        private int nextRow = 1;

        /// <summary>Links the object to a new row of the template's class holding the given properties.</summary>
        public int CreateLinkSetProperties(ObjectId entityId, string templateName, StringCollection propNames, StringCollection propValues)
        {
            int row = nextRow++;
            var props = new Dictionary<string, string> { { "ClassName", templateName } };
            for (int i = 0; i < propNames.Count; i++) props[propNames[i]] = i < propValues.Count ? propValues[i] : null;
            rows[row] = props;
            rowOfObject[entityId] = row;
            return row;
        }
        public int FindAcPpRowId(ObjectId entityId) => rowOfObject.TryGetValue(entityId, out var row) ? row : -1;
        public Dictionary<string, string> GetProperties(int rowId) => rows.TryGetValue(rowId, out var p) ? new Dictionary<string, string>(p) : null;
        public PnPRowIdArray GetRelatedRowIds(string relationshipType, string role1, int rowId1, string role2) =>
            new PnPRowIdArray(relations.Where(r => r.type == relationshipType && r.role1 == role1 && r.row1 == rowId1 && r.role2 == role2).Select(r => r.row2)
                .Concat(relations.Where(r => r.type == relationshipType && r.role2 == role1 && r.row2 == rowId1 && r.role1 == role2).Select(r => r.row1)));
        public void Relate(string relationshipType, string role1, int rowId1, string role2, int rowId2)
        {
            if (relations.Any(r => r.type == relationshipType && ((r.row1 == rowId1 && r.row2 == rowId2) || (r.row1 == rowId2 && r.row2 == rowId1))))
                throw new DLException("relationship exists", new PnPException(PnPCompletionStatus.DuplicatedRelationshipInsertionException, "duplicated relationship"));
            relations.Add((relationshipType, role1, rowId1, role2, rowId2));
        }
    }
}
