/*
 * Holds one inspection with its answered questions and converts it into the CurrentInspection
 * model. The constructor starts both answer lists empty, so ToCurrentInspection can loop over them
 * as long as no caller replaces them with null. ToCurrentInspection copies the scalar fields one
 * by one. It then adds the regular answers, followed by the defect answers, to the single
 * QuestionAnswers collection of the result.
 */
using Selvenor.Smartscan.Models;
using System;
using System.Collections.Generic;

namespace Selvenor.Smartscan.ViewModels
{
    public class InspectionDto : BaseDto
    {
        public InspectionDto()
        {
            this.QuestionAnswerDtos = new List<ExamQuestionDto>();
            this.DefectQuestionAnswerDtos = new List<ExamQuestionDto>();
        }

        public Guid ID { get; set; }

        public string JobNumber { get; set; }

        public string PONumber { get; set; }

        public DateTimeOffset? LastTestedOn { get; set; }

        /// <summary>Stored as text (see DataManager.InsertExam), which reads back as DateTime.</summary>
        public DateTime TestedOn { get; set; }

        public DateTimeOffset ValidPeriodStartOn { get; set; }

        /// <summary>Stored as text (see DataManager.InsertExam), which reads back as DateTime.</summary>
        public DateTime ValidPeriodEndOn { get; set; }

        /// <summary>Stored as text, like TestedOn.</summary>
        public DateTime NextTestOn { get; set; }

        public DateTimeOffset? ApprovedOn { get; set; }

        public bool IsApproved { get; set; }

        public int? CertNumber { get; set; }

        public string Notes { get; set; }

        public Guid LocationID { get; set; }

        public int PeriodicityID { get; set; }

        public int TypeID { get; set; }

        public int StatusID { get; set; }

        public int ExaminerID { get; set; }

        public int? ApproverID { get; set; }

        public Guid ItemID { get; set; }

        public InspectionResultEnum Result { get; set; }

        public int TenantID { get; set; }

        public string CreatedBy { get; set; }

        public DateTimeOffset ModifiedOn { get; set; }

        public DateTimeOffset CreatedOn { get; set; }

        public bool FromMobile { get; set; }

        /// <summary>
        /// These are public fields, not properties. The regular answers are added first by
        /// ToCurrentInspection.
        /// </summary>
        public IList<ExamQuestionDto> QuestionAnswerDtos;

        /// <summary>
        /// Defect answers are added after the regular ones into the same QuestionAnswers
        /// collection, so the result keeps no separate defect list.
        /// </summary>
        public IList<ExamQuestionDto> DefectQuestionAnswerDtos;

        public bool IsCurrentCert { get; set; }

        public bool IsOngoing { get; set; }

        public bool IsCurrentTypedCert { get; set; }

        #region Properties from Item
        /// <summary>
        /// These item fields are not carried into CurrentInspection.
        /// </summary>
        public string ItemSerialID { get; set; }

        public string ItemGroupName { get; set; }
        #endregion
        /// <summary>
        /// Copies every scalar inspection field except the item's serial ID and group name. The
        /// answer lists are converted element by element, in list order.
        /// </summary>
        public CurrentInspection ToCurrentInspection()
        {
            var result = new CurrentInspection
            {
                ID = this.ID,
                JobNumber = this.JobNumber,
                PONumber = this.PONumber,
                LastTestedOn = this.LastTestedOn,
                TestedOn = this.TestedOn,
                ValidPeriodStartOn = this.ValidPeriodStartOn,
                ValidPeriodEndOn = this.ValidPeriodEndOn,
                NextTestOn = this.NextTestOn,
                Result = this.Result,
                Notes = this.Notes,
                LocationID = this.LocationID,
                PeriodicityID = this.PeriodicityID,
                TypeID = this.TypeID,
                StatusID = this.StatusID,
                ExaminerID = this.ExaminerID,
                ItemID = this.ItemID,
                FromMobile = this.FromMobile,
                CreatedOn = this.CreatedOn,
                ModifiedOn = this.ModifiedOn,
                CreatedBy = this.CreatedBy,
                TenantID = this.TenantID,
                CertNumber = this.CertNumber,
                IsApproved = this.IsApproved,
                ApprovedOn = this.ApprovedOn,
                ApproverID = this.ApproverID,
                IsCurrentCert = this.IsCurrentCert,
                IsCurrentTypedCert = this.IsCurrentTypedCert,
                IsOngoing = this.IsOngoing
            };


            // Each ExamQuestionDto becomes a CurrentQuestionAnswer that carries only seven of its
            // values. Question text, help, header and rank are dropped.
            foreach (var item in this.QuestionAnswerDtos)
            {
                result.QuestionAnswers.Add(new CurrentQuestionAnswer
                {
                    InspectionID = item.InspectionID,
                    QuestionID = item.QuestionID,
                    Answer = item.Answer,
                    Target = item.Target,
                    TenantID = item.TenantID,
                    Notes = item.Notes,
                    DocumentID = item.DocumentID
                });
            }

            // Uses the same mapping as above. For example, 3 regular and 2 defect answers add 5
            // entries, with the 2 defect ones last.
            foreach (var item in this.DefectQuestionAnswerDtos)
            {
                result.QuestionAnswers.Add(new CurrentQuestionAnswer
                {
                    InspectionID = item.InspectionID,
                    QuestionID = item.QuestionID,
                    Answer = item.Answer,
                    Target = item.Target,
                    TenantID = item.TenantID,
                    Notes = item.Notes,
                    DocumentID = item.DocumentID
                });
            }
            return result;
        }


    }
}
