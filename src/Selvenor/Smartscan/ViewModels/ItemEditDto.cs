/*
 * Holds an item for editing. It has the same fields as ItemDto plus division and customer names,
 * optional sub-group, description and sub-location IDs, and creation details. Both extra-field
 * lists start empty.
 */
using System;
using System.Collections.Generic;

namespace Selvenor.Smartscan.ViewModels
{
    public class ItemEditDto : BaseDto
    {
        public ItemEditDto()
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

        public IList<ExtFieldDto> ExtFieldDtos { get; set; }

        public IList<GroupExtFieldDto> GroupExtFieldDtos { get; set; }

        public string DivisionName { get; set; }

        public string CustomerName { get; set; }

        public Guid? SubGroupID { get; set; }

        public Guid? DescriptionID { get; set; }

        public Guid? SubLocationID { get; set; }

        /// <summary>
        /// FromMobile, CreatedOn and CreatedBy have private setters, so outside code can only read
        /// them. Unless they are set from inside the class, they keep their defaults: false,
        /// default(DateTimeOffset) and null.
        /// </summary>
        public bool FromMobile { get; private set; }

        public DateTimeOffset CreatedOn { get; private set; }

        public string CreatedBy { get; private set; }
    }
}
