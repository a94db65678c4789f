/*
 * Groups faulty operations under one named part, identified by its position and its father part
 * Guid.
 */
using System;
using System.Collections.Generic;

namespace TimberFrame.DashboardCode.Controls.Creators.BvxCheckers.Models
{
    public class BvxLog
    {
        public string Name { get; set; }
        public string PartPos { get; set; }
        public Guid FatherPartGuid { get; set; }
        public List<BvxOperationLog> FaultOperations { get; set; }
        public BvxLog()
        {
            // The list starts empty, so callers can add entries without a null check.
            FaultOperations = new List<BvxOperationLog>();
        }
    }
}
