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

        public DateTimeOffset TestedOn { get; set; }

        public DateTimeOffset NextTestOn { get; set; }
    }
}
