/*
 * Item summary data: CertifyViewModel queues these, prints GroupsName and SerialID, and loads full
 * records by ID.
 */
using System;

namespace Selvenor.Smartscan
{
    public class ItemSummaryDto : BaseDto
    {
        #region Properties

        public Guid ID { get; set; }

        public string SerialID { get; set; }

        public string GroupsName { get; set; }

        public int CustomerID { get; set; }

        #endregion
    }
}
