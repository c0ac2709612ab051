/*
 * Holds an optional count of latest exam results and compares instances by that count alone.
 */
namespace PriroBex.Core.Model
{
	public class StudyResultsUserPreferences
	{
		public int? NumberOfLatestExamResults { get; set; }

		public override int GetHashCode()
		{
			if (NumberOfLatestExamResults.HasValue)
			{
				return NumberOfLatestExamResults.GetHashCode();
			}
			else
			{
				return 0;
			}
		}

		public override bool Equals(object obj)
		{
			var other = obj as StudyResultsUserPreferences;

			if (other == null)
			{
				return false;
			}

			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}

			// Lifted == on int? treats two nulls as equal and null as unequal to any number, so
			// null against 0 gives false.
			return NumberOfLatestExamResults == other.NumberOfLatestExamResults;
		}
	}
}
