/*
 * Carries an extended field as set up for a group, with a label, a DataTypeEnum type, units and a
 * row order, plus its description and an answer string.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Selvenor.Smartscan.Models;

namespace Selvenor.Smartscan.Services.Models
{
    public class GroupExtFieldDto
    {
        public Guid Id { get; set; }

        public int TenantId { get; set; }

        public int ExtFieldId { get; set; }

        public Guid GroupId { get; set; }

        /// <summary>
        /// The Display attributes give the labels for Label, DataType and UnitsOfMeasurement.
        /// </summary>
        [Display(Name = "Label Text")]
        public string Label { get; set; }

        [Display(Name = "Data Type")]
        public DataTypeEnum DataType { get; set; }

        [Display(Name = "Units Of Measurement")]
        public string UnitsOfMeasurement { get; set; }

        public int RowOrder { get; set; }

        public DateTime ChangedOn { get; set; }

        public string ChangedBy { get; set; }

        public string Description { get; set; }

        public string Answer { get; set; }
    }
}
