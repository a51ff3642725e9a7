// Stand-in for Firebase Realtime Database (Firebase SDK): references read and write the in-memory tree of
// DatabaseTree; every task is already complete (so `await` goes on at once, ContinueWith runs on the thread
// pool). A transaction runs its function once on the current value; Abort (or a throwing function) faults
// the task with a DatabaseException, as the SDK's "transaction aborted" error does.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Database
{
    public sealed class DatabaseException : Exception
    {
        public DatabaseException(string message) : base(message)
        {
        }
    }

    public static class ServerValue
    {
        public static readonly object Timestamp = new Dictionary<string, object> { { ".sv", "timestamp" } };
    }

    public sealed class FirebaseDatabase
    {
        static readonly FirebaseDatabase s_Default = new FirebaseDatabase();

        public static FirebaseDatabase DefaultInstance { get { return s_Default; } }

        public DatabaseReference RootReference { get { return new DatabaseReference(new string[0]); } }
    }

    public sealed class DatabaseReference
    {
        readonly string[] m_Path;

        internal DatabaseReference(string[] path)
        {
            m_Path = path;
        }

        public string Key { get { return m_Path.Length == 0 ? null : m_Path[m_Path.Length - 1]; } }

        public DatabaseReference Child(string pathString)
        {
            var path = new List<string>(m_Path);
            path.AddRange(DatabaseTree.Split(pathString));
            return new DatabaseReference(path.ToArray());
        }

        public Task<DataSnapshot> GetValueAsync()
        {
            return Task.FromResult(new DataSnapshot(this, DatabaseTree.Read(m_Path)));
        }

        public Task SetValueAsync(object value)
        {
            DatabaseTree.Write(m_Path, DatabaseTree.Store(value));
            return Task.CompletedTask;
        }

        public Task SetRawJsonValueAsync(string jsonValue)
        {
            DatabaseTree.Write(m_Path, DatabaseTree.FromJson(jsonValue));
            return Task.CompletedTask;
        }

        public Task RemoveValueAsync()
        {
            DatabaseTree.Write(m_Path, null);
            return Task.CompletedTask;
        }

        public Task<DataSnapshot> RunTransaction(Func<MutableData, TransactionResult> transaction)
        {
            lock (DatabaseTree.Lock)
            {
                TransactionResult result;
                try
                {
                    // The function is called exactly once, on the stored value, whereas the SDK
                    // may call it several times, retrying when the value on the server has changed
                    // in between.
                    result = transaction(new MutableData(Key, DatabaseTree.Read(m_Path)));
                }
                catch (Exception e)
                {
                    return Task.FromException<DataSnapshot>(e);
                }
                if (result == null || result.Data == null)
                    return Task.FromException<DataSnapshot>(new DatabaseException("The transaction was aborted, because the transaction function returned kTransactionResultAbort."));
                DatabaseTree.Write(m_Path, result.Data.Node);
                return GetValueAsync();
            }
        }
    }

    public sealed class DataSnapshot
    {
        readonly object m_Node;

        internal DataSnapshot(DatabaseReference reference, object node)
        {
            Reference = reference;
            m_Node = node;
        }

        public DatabaseReference Reference { get; }
        public string Key { get { return Reference.Key; } }
        public object Value { get { return DatabaseTree.Output(m_Node); } }

        public IEnumerable<DataSnapshot> Children
        {
            get
            {
                var children = new List<DataSnapshot>();
                if (m_Node is Dictionary<string, object> dict)
                {
                    foreach (var key in DatabaseTree.OrderedKeys(dict))
                        children.Add(new DataSnapshot(Reference.Child(key), dict[key]));
                }
                return children;
            }
        }

        public DataSnapshot Child(string path)
        {
            return new DataSnapshot(Reference.Child(path), DatabaseTree.Find(m_Node, DatabaseTree.Split(path)));
        }

        public string GetRawJsonValue()
        {
            return DatabaseTree.ToJson(m_Node);
        }
    }

    public sealed class MutableData
    {
        internal object Node;

        internal MutableData(string key, object node)
        {
            Key = key;
            Node = node;
        }

        public string Key { get; }
        public object Value { get { return DatabaseTree.Output(Node); } set { Node = DatabaseTree.Store(value); } }
        public long ChildrenCount { get { return Node is Dictionary<string, object> dict ? dict.Count : 0; } }
    }

    public sealed class TransactionResult
    {
        internal readonly MutableData Data;

        TransactionResult(MutableData data)
        {
            Data = data;
        }

        public static TransactionResult Success(MutableData resultData)
        {
            return new TransactionResult(resultData);
        }

        public static TransactionResult Abort()
        {
            return new TransactionResult(null);
        }
    }
}
