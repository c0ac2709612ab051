/*
 * One special need, with a label, Swedish and English texts, start and end dates, optional extra
 * text, ids, and an order number. A null MasterSpecialNeedId marks a top-level entry; otherwise
 * the entry belongs under the need with that SpecialNeedId, the link
 * TALSmartSpecialNeed.FromTALSpecialNeed relies on.
 */
using PriroBex.Core.Util;

namespace PriroBex.Core.Model
{
    public class TALSpecialNeed
    {
        public TALSpecialNeed ()
        {
            
        }
        /// <summary>
        /// Copies every stored property; LocalizedText is computed on read and needs no copying.
        /// References are shared, and the strings they point to are immutable.
        /// </summary>
        public TALSpecialNeed(TALSpecialNeed specialNeed){
            Label = specialNeed.Label;
            EnText = specialNeed.EnText;
            SvText = specialNeed.SvText;
            StartDate = specialNeed.StartDate;
            FormatedStartDate = specialNeed.FormatedStartDate;
            EndDate = specialNeed.EndDate;
            FormatedEndDate = specialNeed.FormatedEndDate;
            HasExtraText = specialNeed.HasExtraText;
            ExtraText = specialNeed.ExtraText;
            MasterSpecialNeedId = specialNeed.MasterSpecialNeedId;
            SpecialNeedId = specialNeed.SpecialNeedId;
            SpecialNeedStudentId = specialNeed.SpecialNeedStudentId;
            OrderNr = specialNeed.OrderNr;
        }

        public string Label { get; set; }
        /// <summary>
        /// Chooses between SvText and EnText through LocUtil.LocaleString on each read.
        /// </summary>
        public string LocalizedText { get { return LocUtil.LocaleString (SvText,EnText); } }
        public string EnText { get; set; }
        public string SvText { get; set; }
        
        public string FormatedStartDate { get; set; }
        public string StartDate { get; set; }
        public string FormatedEndDate { get; set; }
        public string EndDate { get; set; }

        public bool HasExtraText { get; set; }
        public string ExtraText { get; set; }

        public int? MasterSpecialNeedId { get; set; }
        public int SpecialNeedId { get; set; }
        public int SpecialNeedStudentId { get; set; }

        public int OrderNr { get; set; }
    }
}
