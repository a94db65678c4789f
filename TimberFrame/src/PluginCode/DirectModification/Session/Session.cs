/*
 * Reads and writes a single SessionData object in the host session store under a fixed key, so
 * every instance of this class uses the same stored slot.
 */
using System;
using Tekla.BIM.DirectManipulation.Services.Session;
using Tekla.Structures.Model;

namespace TimberFrame.PluginCode.DirectModification.Session
{
    public class Session
    {
        
        private readonly ISession _session;
        readonly Guid _sessionGuid;

        public Session(ISession session)
        {
            _sessionGuid = new Guid("08666847-5a23-4bd1-86e8-e61d5279fdab");
            this._session = session;
        }

        public SessionData LoadSession()
        {
            _session.Load(_sessionGuid, out SessionData myData);
            // A missing entry yields a new SessionData, so callers get a non-null result.
            return myData ?? new SessionData();
        }

        public void SaveSession(SessionData sessionData)
        {
            _session?.Save(_sessionGuid, sessionData);
        }

        

        
    }
}
