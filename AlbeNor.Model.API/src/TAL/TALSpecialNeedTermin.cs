using System.Collections.Generic;

namespace AlbeNor.Model.API.TAL
{
    /// <summary>
    /// A labelled term, with start and end strings in uppercase-named properties, holding a list of
    /// TALSpecialNeed entries.
    /// </summary>
    public class TALSpecialNeedTermin
    {
        public string ENDDATE { get; set; }
        public string LABEL { get; set; }
        public string STARTDATE { get; set; }
        public List<TALSpecialNeed> SpecialNeeds { get; set; }
    }
}
