/*
 * Holds an item's stored fields, its group name, and two lists of extra-field answers, one
 * item-level and one group-level. The constructor starts both lists empty so readers can iterate
 * without a null check.
 */
using System;
using System.Collections.Generic;

namespace Selvenor.Smartscan.ViewModels
{
    public class ItemDto : BaseDto
    {
        public ItemDto()
        {
            this.ExtFieldDtos = new List<ExtFieldDto>();
            this.GroupExtFieldDtos = new List<GroupExtFieldDto>();
        }

        public Guid ID { get; set; }

        public string SerialID { get; set; }

        public string ScanID { get; set; }

        public string ORCertNo { get; set; }

        public string Notes { get; set; }

        public bool IsActive { get; set; }

        public bool IsFixed { get; set; }

        public Guid GroupID { get; set; }

        public Guid LocationID { get; set; }

        public Guid? AssigneeID { get; set; }

        public Guid? ManufacturerID { get; set; }

        public int CustomerID { get; set; }

        public int DivisionID { get; set; }

        public string GroupName { get; set; }


        /// <summary>
        /// Settable, so a caller can replace the empty list created by the constructor, including
        /// with null.
        /// </summary>
        public IList<ExtFieldDto> ExtFieldDtos { get; set; }

        public IList<GroupExtFieldDto> GroupExtFieldDtos { get; set; }
    }
}
