/*
 * Outcome of saving special needs, holding a TALEventLight rather than a full TALEvent.
 */
namespace PriroBex.Core.Model
{
    public class TALSaveSpecialNeedsResult
    {
        public TALEventLight TalEvent { get; set; }
        public TALSaveSpecialNeedsResultCode ResultCode { get; set; }
        public TALSaveSpecialNeedsResult ()
        {
        }
    }
}
