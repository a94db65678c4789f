/*
 * Deletes every control line, point, circle and arc in the open Tekla model, commits the deletions
 * once after the loop and shows how many succeeded in a message window. Any exception is caught
 * and logged, not thrown.
 */
using System;
using Tekla.Structures.Dialog;
using Tekla.Structures.Model;
using Tekla.Structures.Model.Operations;
using Britemex.Logger.BaseLogger.Extensions;
using Britemex.Logger.Windows.MessageWindows.Models;

namespace TimberFrame.DashboardCode.Controls.Creators.ConstructionObjectRemovers
{
    public class ConstructionObjectRemover
    {
        public ConstructionObjectRemover()
        {
        }

        public void Create()
        {
            try
            {
                Model myModel = new Model();
                // AutoFetch is a static setting, so switching it off here also affects later
                // enumerations until something sets it back, as PhaseEqualizer does.
                ModelObjectEnumerator.AutoFetch = false;
                ModelObjectEnumerator enumerator = myModel.GetModelObjectSelector()
                    .GetAllObjectsWithType(new Type[]
                    {
                        typeof(ControlLine),
                        typeof(ControlPoint),
                        typeof(ControlCircle),
                        typeof(ControlArc)
                    });


                int i = 0;
                int y = 0;
                while (enumerator.MoveNext())
                {
                    ModelObject mo = enumerator.Current;
                    if (mo != null)
                    {
                        // Only successful deletions, counted in i, appear in the message.
                        bool succeded = mo.Delete();
                        if (succeded)
                            i++;
                        else
                            y++;
                    }
                }

                myModel.CommitChanges();
                this.LogMessageWindow(new MessageWindowInput() { Title = "Objecten verwijderd", Message = $"{i} objecten verwijderd." });
               
            }
            catch (Exception e)
            {
                this.LogError("Error in Create in ConstructionObjectRemover", e);
            }
        }
    }
}
