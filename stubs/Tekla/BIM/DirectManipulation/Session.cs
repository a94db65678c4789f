// Stand-in for the direct-manipulation API of the Tekla Structures host (Tekla.BIM.DirectManipulation):
// see README. Session: data a feature keeps between activations, per context name, in memory.
using System;
using System.Collections.Generic;

namespace Tekla.BIM.DirectManipulation.Services.Session
{
    public interface ISession
    {
        /// <summary>The value saved under the key, or the type's default when none was.</summary>
        void Load<T>(Guid key, out T value);

        void Save<T>(Guid key, T value);
    }

    /// <summary>The session contexts of one connection: one per name.</summary>
    public class SessionStore
    {
        private readonly Dictionary<string, SessionContext> _contexts = new Dictionary<string, SessionContext>();

        public ISession OpenContext(string name)
        {
            if (!_contexts.TryGetValue(name, out var context))
            {
                context = new SessionContext();
                _contexts[name] = context;
            }

            return context;
        }
    }

    public class SessionContext : ISession
    {
        private readonly Dictionary<Guid, object> _values = new Dictionary<Guid, object>();

        public void Load<T>(Guid key, out T value) =>
            value = _values.TryGetValue(key, out var stored) && stored is T typed ? typed : default;

        public void Save<T>(Guid key, T value) => _values[key] = value;
    }
}
