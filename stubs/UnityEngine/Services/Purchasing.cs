// Stand-in billing store (UnityEngine.Purchasing) for the project's InAppManager. There is no store here, so the only
// store is UnpaidStore: nothing is ever paid. Tests may put their own Store subclass in Instance.
using System;

namespace UnityEngine.Purchasing
{
    public abstract class Store
    {
        public static Store Instance = new UnpaidStore();

        public abstract void Purchase(string productId, Action<string, bool> onResult);
        public abstract void Restore(Action<string[]> onRestored);
        public abstract string GetPrice(string productId);
    }

    public class UnpaidStore : Store
    {
        public override void Purchase(string productId, Action<string, bool> onResult) { onResult(productId, false); }
        public override void Restore(Action<string[]> onRestored) { onRestored(new string[0]); }
        public override string GetPrice(string productId) { return ""; }
    }
}
