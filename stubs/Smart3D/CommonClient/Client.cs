// Stand-in for the Smart 3D API (CommonClient.dll, Ingr.SP3D.Common.Client[.Services]): the client session,
// i.e. the active connection, the select set, the error handler, the transaction manager, and the SQL filter.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ingr.SP3D.Common.Middle;

namespace Ingr.SP3D.Common.Client
{
    public class BOCollection : Collection<BusinessObject> { }

    /// <summary>A filter given as "Select oid from &lt;interface&gt;": the objects that support the interface.</summary>
    public class SQLFilter
    {
        private string sql = "";

        public void SetSQLFilterString(string sql) => this.sql = sql;

        public ReadOnlyCollection<BusinessObject> Apply() => Apply(Services.ClientServiceProvider.WorkingSet.ActiveConnection);

        public ReadOnlyCollection<BusinessObject> Apply(SP3DConnection connection)
        {
            string interfaceName = sql.Split(' ').Last();
            return new ReadOnlyCollection<BusinessObject>(connection.Objects.Where(o => o.SupportsInterface(interfaceName)).ToList());
        }
    }
}

namespace Ingr.SP3D.Common.Client.Services
{
    public class WorkingSet
    {
        public SP3DConnection ActiveConnection { get; set; } = new SP3DConnection();
    }

    public class SelectSet
    {
        public BOCollection SelectedObjects { get; } = new BOCollection();
    }

    public class ErrHandler
    {
        public List<string> Lines { get; } = new List<string>();
        public void LogError(string source, int level, string text) => Lines.Add($"{source} [{level}] {text}");
    }

    public class TransactionMgr
    {
        public List<string> Committed { get; } = new List<string>();
        public int Aborted { get; private set; }
        public void Commit(string name) => Committed.Add(name);
        public void Abort() => Aborted++;
    }

    public static class ClientServiceProvider
    {
        public static WorkingSet WorkingSet { get; } = new WorkingSet();
        public static SelectSet SelectSet { get; } = new SelectSet();
        public static ErrHandler ErrHandler { get; } = new ErrHandler();
        public static TransactionMgr TransactionMgr { get; } = new TransactionMgr();
    }
}
