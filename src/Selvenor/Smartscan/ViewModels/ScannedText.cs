/*
 * Shape of the JSON in a scanned code, which ZxScannerViewModel reads through JsonConvert. Absent
 * members come back null. Id, DivisionId, CustomerId, ExamTypeId and PeriodicityId are cast to
 * non-null types there, while LocationId and SubLocationId may stay null.
 */
using System;

namespace Selvenor.Smartscan.ViewModels
{
    public class ScannedText
    {
        public Guid? Id { get; set; }
        public string SerialNo { get; set; }
        public int? DivisionId { get; set; }
        public string Division { get; set; }
        public int? CustomerId { get; set; }
        public string Customer { get; set; }
        public Guid? LocationId { get; set; }
        public string Location { get; set; }
        public Guid? SubLocationId { get; set; }
        public string SubLocation { get; set; }
        public string JobNo { get; set; }
        public string PoNo { get; set; }
        public int? ExamTypeId { get; set; }
        public string ExamType { get; set; }
        public int? PeriodicityId { get; set; }
        public string Periodicity { get; set; }
    }
}
