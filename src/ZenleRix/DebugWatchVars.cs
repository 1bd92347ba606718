/*
 * Wraps a named value for the debug console's watch list. Each constructor registers the instance
 * with DebugConsole by reference before the value is stored. UnRegister removes the entry by Name
 * alone.
 */
namespace ZenleRix
{
    using UnityEngine;
    using UnityEngine.UI;


    public abstract class WatchVarBase
    {
        protected object _value;

        public WatchVarBase(string name, object val) : this(name)
        {
            _value = val;
        }

        public WatchVarBase(string name)
        {
            Name = name;
            Register();
        }

        public string Name { get; private set; }

        public object ObjValue { get { return _value; } }

        public void Register()
        {
            DebugConsole.RegisterWatchVar(this);
        }

        public void UnRegister()
        {
            DebugConsole.UnRegisterWatchVar(Name);
        }

        public override string ToString()
        {
            if (_value == null)
                return "<null>";
            else
                return _value.ToString();
        }
    }

    public class WatchVar<T> : WatchVarBase
    {
        public WatchVar(string name) : base(name)
        {
        }

        public WatchVar(string name, T val) : base(name, val)
        {
        }

        public T Value
        {
            // Casts the stored object back to T. If nothing was assigned and T is a value type,
            // unboxing null throws.
            get { return (T)_value; }
            set { _value = value; }
        }
    }

}
