/*
 * Holds an item for display. Each of its IDs is paired with a resolved name: manufacturer,
 * division, customer, group, location, assignee and status. It also holds the exam dates, exam
 * type and exam notes, plus both extra-field lists, which start empty.
 */
using System;
using System.Collections.Generic;

namespace Selvenor.Smartscan.ViewModels
{
    public class ItemShowDto : BaseDto
    {
        public ItemShowDto()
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

        public Guid? ManufacturerID { get; set; }

        public string ManufacturerName { get; set; }

        public int DivisionID { get; set; }

        public string DivisionName { get; set; }

        public int CustomerID { get; set; }

        public string CustomerName { get; set; }

        public Guid GroupID { get; set; }

        public string GroupName { get; set; }

        public Guid LocationID { get; set; }

        public string LocationName { get; set; }

        public Guid? AssigneeID { get; set; }

        public string AssigneeName { get; set; }

        public int StatusID { get; set; }

        public string StatusName { get; set; }

        /// <summary>
        /// Null when the item has never been inspected. The exam dates are read as date() text.
        /// </summary>
        public DateTime? TestedOn { get; set; }

        /// <summary>
        /// Nullable like TestedOn.
        /// </summary>
        public DateTime? NextTestOn { get; set; }

        /// <summary>
        /// ExamTypeID is a non-nullable int, so for an item with no inspection it holds 0 unless
        /// set otherwise, even while TestedOn is null.
        /// </summary>
        public int ExamTypeID { get; set; }

        public string ExamTypeName { get; set; }

        public string ExamNotes { get; set; }

        public IList<ExtFieldDto> ExtFieldDtos { get; set; }

        public IList<GroupExtFieldDto> GroupExtFieldDtos { get; set; }
    }
}
