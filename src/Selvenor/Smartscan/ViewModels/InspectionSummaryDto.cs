using System;

namespace Selvenor.Smartscan.ViewModels
{
    /// <summary>
    /// Short inspection row for lists; ItemGroupsName is spelled differently from
    /// InspectionDto.ItemGroupName, so the two types do not map onto each other by name.
    /// </summary>
    public class InspectionSummaryDto : BaseDto
    {
        public Guid ID { get; set; }

        public Guid ItemID { get; set; }

        public string ItemSerialID { get; set; }

        public string ItemGroupsName { get; set; }

        public int ItemCustomerID { get; set; }

        /// <summary>Stored as text (see DataManager.InsertExam), which reads back as DateTime.</summary>
        public DateTime TestedOn { get; set; }

        public DateTime NextTestOn { get; set; }
    }
}
