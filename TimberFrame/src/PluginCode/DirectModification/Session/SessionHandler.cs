/*
 * SessionHandler keeps the fields of the stored SessionData up to date from separate UI actions,
 * each through a load, change and save cycle on the given ISession. Every method wraps that
 * ISession in a new Session, loads the current SessionData, falls back to a fresh one, sets one or
 * two fields and writes the whole object back with SaveSession. Most methods also set
 * ActiveControl, so whichever of them ran last decides the stored control. SaveRandomPart,
 * SaveGeneratedPart and SaveRandomElectraTube take a string and leave ActiveControl as it was.
 * Errors never reach the caller; some methods log them and others drop them.
 */
using System;
using Tekla.BIM.DirectManipulation.Services.Session;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.PluginCode.DirectModification.Session
{
    /// <summary>
    /// Every save loads the stored data, changes only its own fields and writes it all back, so
    /// fields set by other saves are kept.
    /// </summary>
    public static class SessionHandler
    {
        /// <summary>
        /// Failures are logged and swallowed, so a failed save leaves the earlier state in place
        /// and the caller is not told.
        /// </summary>
        public static void SaveSession(ISession iSession, ActiveControl activeControl)
        {
            // The try also covers building the Session wrapper and loading, so a failure at any of
            // these steps ends the call before anything is written.
            try
            {
                var session = new Session(iSession);
                // The load must come before any field is set. For example, if the store holds
                // WindowGuid A and OpeningGuid B, this call writes them back unchanged next to the
                // new ActiveControl.
                var sessionData = session.LoadSession();

                // LoadSession already returns a new object instead of null, so this branch is only
                // a second guard.
                if (sessionData == null)
                {
                    sessionData = new SessionData();
                }

                sessionData.ActiveControl = activeControl;
                // Only ActiveControl differs from what was loaded, so the store changes only in
                // that field.
                session.SaveSession(sessionData);
            }
            catch (Exception e)
            {
                // The exception is passed both as the logging target and as the error argument.
                e.LogError("Error in SessionHandler in SessionHandler.", e);
            }
        }

        /// <summary>
        /// Exceptions here are swallowed without logging, so a failed save leaves no trace.
        /// </summary>
        public static void SaveWindow(ISession iSession, ActiveControl activeControl, Guid selected)
        {
            // The pattern is the same as in SaveSession, but this method also records which window
            // is selected.
            try
            {
                var session = new Session(iSession);
                var sessionData = session.LoadSession();

                if (sessionData == null)
                {
                    sessionData = new SessionData();
                }

                sessionData.ActiveControl = activeControl;
                // Guid.Empty is stored like any other value, so passing it replaces a stored
                // window id.
                sessionData.WindowGuid = selected;
                // ActiveControl and WindowGuid are written in this one SaveSession call.
                session.SaveSession(sessionData);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// As in SaveWindow, a failure here is dropped without a log entry. The opening id is
        /// paired with ActiveControl in a single save.
        /// </summary>
        public static void SaveOpening(ISession iSession, ActiveControl activeControl, Guid selectedOpeningGuid)
        {
            try
            {
                var session = new Session(iSession);
                var sessionData = session.LoadSession();

                if (sessionData == null)
                {
                    sessionData = new SessionData();
                }

                sessionData.ActiveControl = activeControl;
                // A Guid cannot be null, so the stored opening id is always replaced, even by
                // Guid.Empty.
                sessionData.OpeningGuid = selectedOpeningGuid;
                session.SaveSession(sessionData);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// SaveOutsidePlate follows the same silent pattern as SaveOpening and writes the id to
        /// OutsidePlateGuid.
        /// </summary>
        public static void SaveOutsidePlate(ISession iSession, ActiveControl activeControl,Guid guid)
        {
            try
            {
                var session = new Session(iSession);
                var sessionData = session.LoadSession();

                if (sessionData == null)
                {
                    sessionData = new SessionData();
                }

                sessionData.ActiveControl = activeControl;
                sessionData.OutsidePlateGuid = guid;
                session.SaveSession(sessionData);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// This does not change ActiveControl, so the current control survives the save.
        /// </summary>
        public static void SaveRandomPart(ISession iSession, string guid)
        {
            // Unlike SaveRandomElectraTube, this method does not parse the string, so it cannot
            // fail on a malformed id.
            try
            {
                var session = new Session(iSession);
                var sessionData = session.LoadSession();

                if (sessionData == null)
                {
                    sessionData = new SessionData();
                }

                // The string is stored as given, so null, an empty string or any other text
                // replaces the stored value.
                sessionData.RandomPartGuid = guid;
                session.SaveSession(sessionData);
            }
            catch (Exception e)
            {
                e.LogError("Error in SaveRandomPart in SessionHandler", e);
            }
        }
        /// <summary>
        /// Like SaveRandomPart, this leaves ActiveControl untouched.
        /// </summary>
        public static void SaveGeneratedPart(ISession iSession, string guid)
        {
            try
            {
                var session = new Session(iSession);
                var sessionData = session.LoadSession();

                if (sessionData == null)
                {
                    sessionData = new SessionData();
                }

                // As in SaveRandomPart, the value is kept as an unparsed string.
                sessionData.GeneratedPartGuid = guid;
                session.SaveSession(sessionData);
            }
            catch (Exception e)
            {
                e.LogError("Error in SaveRandomPart in SessionHandler", e);
            }
        }

        /// <summary>
        /// Inside plate ids get the same treatment as outside plate ids: ActiveControl is set and
        /// failures are not logged.
        /// </summary>
        public static void SaveInsidePlate(ISession iSession, ActiveControl activeControl, Guid guid)
        {
            try
            {
                var session = new Session(iSession);
                var sessionData = session.LoadSession();

                if (sessionData == null)
                {
                    sessionData = new SessionData();
                }

                sessionData.ActiveControl = activeControl;
                sessionData.InsidePlateGuid = guid;
                session.SaveSession(sessionData);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// From here on, each method that takes a Guid logs its failures and sets ActiveControl
        /// together with one id field.
        /// </summary>
        public static void SaveAnchorLine(ISession iSession, ActiveControl activeControl, Guid guid)
        {
            try
            {
                var session = new Session(iSession);
                var sessionData = session.LoadSession();

                if (sessionData == null)
                {
                    sessionData = new SessionData();
                }

                sessionData.ActiveControl = activeControl;
                // Only AnchorLineGuid and ActiveControl change. Ids stored for lines, details or
                // cuts are carried over from the load.
                sessionData.AnchorLineGuid = guid;
                session.SaveSession(sessionData);
            }
            catch (Exception e)
            {
                e.LogError("Error in SaveAnchorLine in SessionHandler", e);
            }
        }
        /// <summary>
        /// The shape is the same as SaveAnchorLine, but the id goes to DetailLineGuid.
        /// </summary>
        public static void SaveDetailLine(ISession iSession, ActiveControl activeControl, Guid guid)
        {
            try
            {
                var session = new Session(iSession);
                var sessionData = session.LoadSession();

                if (sessionData == null)
                {
                    sessionData = new SessionData();
                }

                sessionData.ActiveControl = activeControl;
                sessionData.DetailLineGuid = guid;
                session.SaveSession(sessionData);
            }
            catch (Exception e)
            {
                e.LogError("Error in SaveAnchorLine in SessionHandler", e);
            }
        }
        /// <summary>
        /// The id is written to DetailGuid, which is a separate field from DetailLineGuid, so
        /// saving one leaves the other alone.
        /// </summary>
        public static void SaveDetail(ISession iSession, ActiveControl activeControl, Guid guid)
        {
            try
            {
                var session = new Session(iSession);
                var sessionData = session.LoadSession();

                if (sessionData == null)
                {
                    sessionData = new SessionData();
                }

                sessionData.ActiveControl = activeControl;
                sessionData.DetailGuid = guid;
                session.SaveSession(sessionData);
            }
            catch (Exception e)
            {
                e.LogError("Error in SaveAnchorLine in SessionHandler", e);
            }
        }
        /// <summary>
        /// A cut operation id is saved with ActiveControl in a single write, and failures are
        /// logged.
        /// </summary>
        public static void SaveCutOperation(ISession iSession, ActiveControl activeControl, Guid guid)
        {
            try
            {
                var session = new Session(iSession);
                var sessionData = session.LoadSession();

                if (sessionData == null)
                {
                    sessionData = new SessionData();
                }

                sessionData.ActiveControl = activeControl;
                sessionData.CutOperationGuid = guid;
                session.SaveSession(sessionData);
            }
            catch (Exception e)
            {
                e.LogError("Error in SaveCutOperation in SessionHandler", e);
            }
        }

        /// <summary>
        /// The main group id goes to ElectraMainGroup. Box and tube ids loaded from the store are
        /// written back unchanged.
        /// </summary>
        public static void SaveMainElectraGroup(ISession iSession, ActiveControl activeControl, Guid guid)
        {
            try
            {
                var session = new Session(iSession);
                var sessionData = session.LoadSession();

                if (sessionData == null)
                {
                    sessionData = new SessionData();
                }

                sessionData.ActiveControl = activeControl;
                sessionData.ElectraMainGroup = guid;
                session.SaveSession(sessionData);
                
            }
            catch (Exception e)
            {
                e.LogError("Error in SaveMainElectraGroup in SessionHandler", e);
            }
        }

        /// <summary>
        /// This writes ElectraBox. Saving a box does not clear the stored main group, so both can
        /// be set at once.
        /// </summary>
        public static void SaveSingleElectraBox(ISession iSession, ActiveControl activeControl, Guid guid)
        {
            try
            {
                var session = new Session(iSession);
                var sessionData = session.LoadSession();

                if (sessionData == null)
                {
                    sessionData = new SessionData();
                }

                sessionData.ActiveControl = activeControl;
                sessionData.ElectraBox = guid;
                session.SaveSession(sessionData);
            }
            catch (Exception e)
            {
                e.LogError("Error in SaveSingleElectraBox in SessionHandler", e);
            }
        }

        /// <summary>
        /// new Guid throws on a null or malformed string; the exception is caught and logged, and
        /// nothing is saved.
        /// </summary>
        public static void SaveRandomElectraTube(ISession iSession, string guid)
        {
            // The stored ActiveControl is not touched, so selecting a tube keeps the current
            // control. An empty string throws a FormatException and is logged like any other
            // failure.
            try
            {
                var session = new Session(iSession);
                var sessionData = session.LoadSession();

                if (sessionData == null)
                {
                    sessionData = new SessionData();
                }

                // The parse happens before SaveSession, so a bad string never overwrites the
                // stored tube id.
                sessionData.ElectraRandomTubeGuid = new Guid(guid);
                // This call is reached only when the Guid constructor succeeded, for example with
                // a 36-character hyphenated id.
                session.SaveSession(sessionData);
            }
            catch (Exception e)
            {
                e.LogError("Error in SaveRandomPart in SessionHandler", e);
            }
        }
    }
}
