/*
 * Drawing extension that picks a single View from the drawing's sheet. It returns null when the
 * sheet has no View or when reading the sheet throws, which is logged.
 */
using System;
using Tekla.Structures.Drawing;
using Britemex.Logger.BaseLogger.Extensions;

namespace TimberFrame.DashboardCode.DrawingControls.Statics
{
    public static class DrawingHelper
    {
        public static View GetView(this Drawing gaDrawing)
        {
            View view = null;
            try
            {
                var viewEnumerator = gaDrawing.GetSheet().GetAllViews();
                while (viewEnumerator.MoveNext())
                {
                    if (viewEnumerator.Current is View devView)
                    {
                        // Each match overwrites the last, so the last View in enumeration order
                        // wins. For views A, B and C, C is returned.
                        view = devView;
                    }
                }
            }
            catch (Exception e) { e.LogError("Error in GetView in DrawingHelper", e); }

            return view;
        }
    }
}
