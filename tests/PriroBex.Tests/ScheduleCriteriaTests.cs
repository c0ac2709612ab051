/*
 * Builds schedule criteria trees in memory, courses holding their student groups and programs
 * holding their courses, each child linked back to its parent. Posted flattens what
 * ScheduleService.BuildCriteriaFromViewModel makes from a tree into one string per criterion, so a
 * whole result compares as one list. The second test saves registered criteria to the database,
 * takes the editors' view model from ScheduleController on the UI thread, then changes Selected on
 * its items and reads the saved criteria back through the service after each change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PriroBex.Core.Model;
using PriroBex.Core.Presentation;
using PriroBex.Core.Service;
using Xunit;

namespace PriroBex.Tests
{
    /// <summary>The criteria the app posts for the student's schedule, built from the chosen courses and groups.</summary>
    public class ScheduleCriteriaTests
    {
        static SchemaCourseEventWithGroups Course(string code, bool selected, params SchemaStudentGroupLeaf[] groups)
        {
            // HasGroups is true only when groups are given; the parent links are set once the
            // course exists.
            var course = new SchemaCourseEventWithGroups { ExtID = code, CourseCode = code, CourseNameEN = code, Selected = selected,
                StudentGroups = groups.ToList<SchemaStudentGroup>(), HasGroups = groups.Length > 0 };
            groups.ToList().ForEach(g => g.ParentCourseEvent = course);
            return course;
        }

        static SchemaStudentGroupLeaf Group(string code, bool selected, bool isSubGroup = false) =>
            new SchemaStudentGroupLeaf { ExtID = code, GroupCode = code, Selected = selected, IsSubGroup = isSubGroup };

        /// <summary>
        /// Program is Course the other way round: a student group whose children are course events.
        /// </summary>
        static SchemaStudentGroupWithCourseEvents Program(string code, bool selected, params SchemaCourseEventLeaf[] courses)
        {
            var group = new SchemaStudentGroupWithCourseEvents { ExtID = code, GroupCode = code,
                Selected = selected, CourseEvents = courses.ToList<SchemaCourseEvent>() };
            courses.ToList().ForEach(c => c.ParentStudentGroup = group);
            return group;
        }

        static SchemaCourseEventLeaf Leaf(string code, bool selected) =>
            new SchemaCourseEventLeaf { ExtID = code, CourseCode = code, CourseNameEN = code, Selected = selected };

        /// <summary>Each criterion as "course C: its groups" or "group G: its courses", sub groups marked with *.</summary>
        static List<string> Posted(SchemaMyCriteria criteria) =>
            ServiceFactory.Instance.ScheduleService.BuildCriteriaFromViewModel(criteria).Select(c => c.IsGroupFirst
                ? "group " + c.CriterionStudentGroups.Single().GroupCode + ":" + string.Join(",", c.CriterionCourseEvents.Select(e => e.ExtId))
                : "course " + c.CriterionCourseEvents.Single().ExtId + ":" + string.Join(",", c.CriterionStudentGroups.Select(g => g.GroupCode + (g.IsSubGroup ? "*" : "")))).ToList();

        /// <summary>
        /// C1 chosen without groups posts bare; C2 with only G1 of two chosen posts G1, starred as
        /// a sub group; C3 is not chosen, but its chosen G3 brings it in; C4 with every group
        /// chosen posts bare; C5 with nothing chosen is left out. Programs follow the same rules,
        /// and P4, not chosen and empty, is left out.
        /// </summary>
        [Fact]
        public void CriteriaNameChosenPartsOnlyWhenNotAllAreChosenAndTakeInTheParentOfAChosenPart()
        {
            var criteria = new SchemaMyCriteria
            {
                CourseEvents = new List<SchemaCourseEventWithGroups>
                {
                    Course("C1", true),
                    Course("C2", true, Group("G1", true, true), Group("G2", false)),
                    Course("C3", false, Group("G3", true), Group("G4", false)),
                    Course("C4", true, Group("G5", true), Group("G6", true)),
                    Course("C5", false, Group("G7", false))
                },
                StudentGroups = new List<SchemaStudentGroupWithCourseEvents>
                {
                    Program("P1", true, Leaf("L1", true), Leaf("L2", false)),
                    Program("P2", true, Leaf("L3", true), Leaf("L4", true)),
                    Program("P3", false, Leaf("L5", true), Leaf("L6", false)),
                    Program("P4", false),
                    Program("P5", true)
                }
            };

            // Here course criteria come before group criteria, each in the order of its list.
            Assert.Equal(new[] { "course C1:", "course C2:G1*", "course C3:G3", "course C4:", "group P1:L1", "group P2:", "group P3:L5", "group P5:" },
                Posted(criteria));
        }

        [Fact]
        public async Task ClearingACourseOrGroupInTheEditorsClearsItsChosenPartsInTheSavedCriteria()
        {
            var mine = await AppRun.OnUi(async () =>
            {
                // Registered ones, which stay in the lists when cleared.
                var registered = new SchemaMyCriteria
                {
                    CourseEvents = new List<SchemaCourseEventWithGroups> { Course("C1", false, Group("G1", false), Group("G2", false)) },
                    StudentGroups = new List<SchemaStudentGroupWithCourseEvents> { Program("P1", false, Leaf("L1", false), Leaf("L2", false)) }
                };
                // Set after construction, since the helpers do not take these flags.
                registered.CourseEvents[0].IsCourseFromRegistrations = true;
                registered.StudentGroups[0].IsRegisteredOnProgram = true;
                // Saved first, so the controller builds its view model from these criteria.
                await ServiceFactory.Instance.ScheduleService.SaveMyCriteriaToDbAsync(registered);
                // mine is the editors' view model; the choices below set Selected on its items.
                return await ScheduleController.Instance.GetMyCriteriaViewModelAsync();
            });
            // Choosing G1 under C1 and L1 under P1 posts each parent with just that part.
            Assert.Equal(new[] { "course C1:G1", "group P1:L1" }, await Choose(
                () => mine.CourseEvents[0].StudentGroups[0].Selected = true,
                () => mine.StudentGroups[0].CourseEvents[0].Selected = true));
            // Clearing the parents posts nothing at all, so G1 and L1 were cleared with them.
            Assert.Empty(await Choose(() => mine.CourseEvents[0].Selected = false, () => mine.StudentGroups[0].Selected = false));
        }

        /// <summary>
        /// Makes the choices on the UI thread, as the editors do; each one's save holds the service's criteria lock, so
        /// reading the saved criteria through it waits for that save. Gives what the saved criteria post.
        /// </summary>
        static Task<List<string>> Choose(params Func<bool>[] choices) => AppRun.OnUi(async () =>
        {
            SchemaMyCriteria saved = null;
            // saved ends as the criteria read after the last choice; only those are turned into
            // the result.
            foreach (var choice in choices)
            {
                choice();
                saved = await ServiceFactory.Instance.ScheduleService.GetMyCriteriaFromDbOrDownloadAsync();
            }
            return Posted(saved);
        });
    }
}
