/*
 * Course levels: 0 is Unknown, and levels 1 to 5 rise from Undergraduate1 to Research.
 */
namespace PriroBex.Core
{
	public enum StudentCourseLevel
	{
		Unknown = 0,
		Undergraduate1 = 1,
		Undergraduate2 = 2,
		Undergraduate3 = 3,
		Advanced = 4,
		Research = 5
	}
}
