/*
 * Builds a one-level tree of special needs: entries with no MasterSpecialNeedId become masters,
 * each wrapped as a copy, and every other entry is attached to each master whose SpecialNeedId
 * matches its MasterSpecialNeedId. Children and masters are both sorted by OrderNr.
 */
using System.Collections.Generic;
using System.Linq;

namespace PriroBex.Core.Model
{
    public class TALSmartSpecialNeed : TALSpecialNeed
    {
        public TALSmartSpecialNeed () {
            Children = new List<TALSpecialNeed> ();
        }

        public TALSmartSpecialNeed (TALSpecialNeed specialNeed) : base(specialNeed) {
            Children = new List<TALSpecialNeed> ();
        }

        /// <summary>
        /// Example: A(id 1, no master, order 2), B(id 2, master 1, order 5), C(id 3, master 1,
        /// order 1), D(id 4, no master, order 1) give D, then A with children C and B. A child
        /// whose master id matches no master is left out, and a child of a child is attached
        /// nowhere. The input is enumerated twice, once per pass.
        /// </summary>
        public static IEnumerable<TALSmartSpecialNeed> FromTALSpecialNeed (IEnumerable<TALSpecialNeed> specialNeeds) {
            List<TALSmartSpecialNeed> masterSpecialNeeds = new List<TALSmartSpecialNeed> ();

            foreach (var specialNeed in specialNeeds) {
                if (specialNeed.MasterSpecialNeedId == null) {
                    // Masters are copies, while children added below are the original input
                    // objects.
                    TALSmartSpecialNeed masterSpecialNeed = new TALSmartSpecialNeed (specialNeed);
                    masterSpecialNeeds.Add (masterSpecialNeed);
                }
            }

            foreach (var specialNeed in specialNeeds) {
                if (specialNeed.MasterSpecialNeedId != null) {
                    foreach (var masterSpecialNeed in masterSpecialNeeds) {
                        // Every master with a matching id receives the child, so duplicate master
                        // ids each get it.
                        if (specialNeed.MasterSpecialNeedId == masterSpecialNeed.SpecialNeedId) {
                            masterSpecialNeed.Children.Add (specialNeed);
                        }
                    }
                }
            }

            foreach (var masterSpecialNeed in masterSpecialNeeds) {
                // OrderBy is stable, so children with equal OrderNr keep their input order.
                masterSpecialNeed.Children = masterSpecialNeed.Children.OrderBy (s => s.OrderNr).ToList ();
            }

            // Returned without ToList, so the sort runs each time the result is enumerated.
            return masterSpecialNeeds.OrderBy (s => s.OrderNr);
        }

        public ICollection<TALSpecialNeed> Children { get; set; }
    }
}
