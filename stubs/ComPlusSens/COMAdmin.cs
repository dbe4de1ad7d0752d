// Stand-in for the COM+ catalog (COMAdmin interop) of a Windows host. It keeps the
// TransientSubscriptions that are saved, for the SENS stand-in (SensTypeLib.Sens) to deliver to.
using System.Collections.Generic;

namespace COMAdmin
{
    public interface ICatalogCollection
    {
        object Add();
        void SaveChanges();
    }

    public interface ICatalogObject
    {
        void set_Value(string bstrPropName, object val);
    }

    public class COMAdminCatalogClass
    {
        internal static readonly List<CatalogObject> TransientSubscriptions = new List<CatalogObject>();

        public object GetCollection(string bstrCollName)
        {
            // Unlike the COM+ catalog, this ignores the collection name and returns a new empty
            // collection on each call; it also starts Sens.WatchEventFile's timer.
            SensTypeLib.Sens.WatchEventFile();
            return new CatalogCollection();
        }
    }

    internal class CatalogCollection : ICatalogCollection
    {
        private readonly List<CatalogObject> added = new List<CatalogObject>();

        public object Add()
        {
            var item = new CatalogObject();
            added.Add(item);
            return item;
        }

        public void SaveChanges()
        {
            lock (COMAdminCatalogClass.TransientSubscriptions)
            {
                COMAdminCatalogClass.TransientSubscriptions.AddRange(added);
            }
            added.Clear();
        }
    }

    internal class CatalogObject : ICatalogObject
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void set_Value(string bstrPropName, object val)
        {
            Values[bstrPropName] = val;
        }
    }
}
