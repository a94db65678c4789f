/*
 * Pairs an operation kind with a Guid; BvxLog collects these in FaultOperations.
 */
using TimberFrame.DashboardCode.Controls.Creators.BvxCheckers.Enums;
using System;

namespace TimberFrame.DashboardCode.Controls.Creators.BvxCheckers.Models
{
    public class BvxOperationLog
    {
        public OperationType Type { get; set; }
        public Guid Guid { get; set; }
    }
}
