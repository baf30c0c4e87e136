/*
 * Describes one master that still has to be created or mapped: its kind, the name given for it,
 * the chosen action, and many optional string attributes. The numeric fields are not nullable, so
 * an unset AccountId, PindId, Flag or Qty reads as zero. SuggestedMasters, MnfDistributors and
 * MnfMg are single strings here, while OcrMasterMappingDataDTO holds properties with the same
 * names as lists.
 */
using Controller.DTOs;
using System;

namespace Controller.OCR
{
    public partial class OcrPendingMasterDTO
    {
        /// <summary>
        /// Reads as Unit, the first enum value, when never assigned.
        /// </summary>
        public OcrMasterKind MasterType { get; set; }

        public string OcrName { get; set; }
        /// <summary>
        /// Reads as Create, the first enum value, when never assigned.
        /// </summary>
        public OcrMasterAction Action { get; set; }
        public string Type { get; set; }
        public string Tin { get; set; }
        public string Tds { get; set; }
        public string Addr { get; set; }
        public string Sate { get; set; }
        public string State { get; set; }
        public string Pin { get; set; }
        public string Con { get; set; }
        public string Phone { get; set; }
        public long AccountId { get; set; }
        public double PindId { get; set; }
        public string Remarks { get; set; }
        public string Replace { get; set; }
        public string Unit { get; set; }
        public string Category { get; set; }
        public string Ball { get; set; }
        public string Dis { set; get; }
        public string Tissue { get; set; }
        public string MolF { get; set; }
        public int Flag { get; set; }
        public string Group { get; set; }
        public string Subgroup { set; get; }
        public string Note { get; set; }
        public string Note2 { get; set; }
        public string Note3 { get; set; }
        public double Qty { get; set; }

        public string SuggestedMasters { get; set; }
        public string MnfDistributors { get; set; }
        public string MnfMg { get; set; }

    }
}
