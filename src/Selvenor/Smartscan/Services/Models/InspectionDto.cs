/*
 * Holds one inspection as a plain data object with no logic of its own: identifiers, result and
 * signature, scanned codes, location readings, audit stamps and its list of questions.
 */
using System;
using System.Collections.Generic;
using Selvenor.Smartscan.ViewModels;

namespace Selvenor.Smartscan.Services.Models
{
    public class InspectionDto
    {
        public Guid Id { get; set; }

        public int TenantId { get; set; }

        public int CustomerId { get; set; }

        public Guid ItemId { get; set; }

        public string Description { get; set; }

        public string Serial { get; set; }

        public Guid Group { get; set; }

        public int ExamType { get; set; }

        public int UserId { get; set; }

        public DateTime InspectedOn { get; set; }

        public int ResumeManagerId { get; set; }

        public DateTime ResumedOn { get; set; }

        public string ResultComment { get; set; }

        public Guid? Signature { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// Nullable, so an unknown duration stays distinct from zero.
        /// </summary>
        public double? Duration { get; set; }

        public decimal Fee { get; set; }

        public string BarcodeStr { get; set; }

        public string RfidStr { get; set; }

        public string ScanRef { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        public string Provider { get; set; }

        public double? ProviderAccuracyRef { get; set; }

        public double? Accuracy { get; set; }

        public double? Altitude { get; set; }

        public double? Direction { get; set; }

        public double? Speed { get; set; }

        /// <summary>
        /// Kept apart from Latitude, so two latitude values can be held at once; the longitude and
        /// altitude pairs below work the same way.
        /// </summary>
        public double? LatitudeFromDb { get; set; }

        public double? LongitudeFromDb { get; set; }

        public double? AltitudeFromDb { get; set; }

        public DateTime ChangedOn { get; set; }

        public string ChangedBy { get; set; }
        
        /// <summary>
        /// Unlike ChangedOn, this may be null.
        /// </summary>
        public DateTime? CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        /// <summary>
        /// A stored count, not computed from Questions, so whoever sets them must keep the two in
        /// step.
        /// </summary>
        public int AnsweredQuestions { get; set; }

        /// <summary>
        /// Not initialized here, so it is null until assigned.
        /// </summary>
        public IList<ExamQuestionDto> Questions { get; set; }
    }
}
