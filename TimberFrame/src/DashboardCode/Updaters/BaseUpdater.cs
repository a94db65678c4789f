/*
 * Base for the dashboard updaters. It has merge helpers that keep the current value unless a
 * usable wanted value is given, and a progress event that derived classes raise with a percentage.
 */
using System;
using TimberFrame.DashboardCode.Models;
using Tekla.Structures.Model;
using TimberFrame.Framework.BaseExtensions;
using System.Windows.Annotations;

namespace TimberFrame.DashboardCode.Updaters
{
    public class BaseUpdater
    {
        public event EventHandler<double> ProgressChanged;
        
        protected string UpdateString(string current, string wanted)
        {
            if (!String.IsNullOrEmpty(wanted))
            {
                return wanted;
            }
            return current;
        }
        protected int UpdatInt(int current, int wanted)
        {
            // Zero or negative means "not set", so 0 can never be written through this helper;
            // UpdateDouble follows the same rule.
            if (wanted > 0)
            {
                return wanted;
            }
            return current;
        }

        protected double UpdateDouble(double current, double wanted)
        {
            if (wanted > 0)
            {
                return wanted;
            }
            return current;
        }

        protected virtual void OnProgressChanged(double progress)
        {
            ProgressChanged?.Invoke(this, progress);
        }
    }
}
