/*
 * Keeps the student's saved course and group selections in sync with search results and with each
 * other. Search results and the stored criteria get PropertyChanged handlers. A change to Selected
 * on any item fetches the shared criteria context under a semaphore, then adds or removes the item
 * from the saved lists and cascades selection between parents and children. Those cascaded changes
 * fire the same handlers again while the first call is still between Enter and Leave, and the
 * criteria are saved only when Leave returns true. Service updates reload the criteria and raise
 * MyCriteriaViewModelsUpdated, and logout drops the cached context.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using PriroBex.Core.Model;
using PriroBex.Core.Service;
using PriroBex.Core.Util;
using System.ComponentModel;

namespace PriroBex.Core.Presentation
{
	public class ScheduleController : IDisposable
	{
		/// <summary>
		/// Creates the single instance on first access; with the private constructor, every caller
		/// shares it and its one service subscription.
		/// </summary>
		public static ScheduleController Instance
		{
			get
			{
				if (_Instance == null)
				{
					_Instance = new ScheduleController();
				}
				return _Instance;
			}
		}

		static ScheduleController _Instance;

		public event EventHandler<EventData<SchemaMyCriteria>> MyCriteriaViewModelsUpdated;

		/// <summary>
		/// A count of 1 serialises every read, replacement and save of the cached context across
		/// awaits, which a lock statement cannot span.
		/// </summary>
		readonly System.Threading.SemaphoreSlim _SchemaMyCriteriaContextLock = new System.Threading.SemaphoreSlim(1);
		/// <summary>
		/// Null until first needed or after logout; GetSchemaMyCriteriaContextAsync then reloads it
		/// lazily.
		/// </summary>
		SchemaMyCriteriaContext _SchemaMyCriteriaContext;

		ScheduleController()
		{
			ServiceFactory.Instance.ScheduleService.MyCriteriaUpdated += OnMyCriteriaUpdated;
		}

		public void Dispose()
		{
			ServiceFactory.Instance.ScheduleService.MyCriteriaUpdated -= OnMyCriteriaUpdated;	
		}

		/// <summary>
		/// Reloading through GetMyCriteriaViewModelAsync also replaces the cached context, so later
		/// selection handlers work on the same object subscribers receive.
		/// </summary>
		private async void OnMyCriteriaUpdated(object sender, EventArgs eventArgs)
		{
			var myCriteriaVM = await GetMyCriteriaViewModelAsync();
			if (MyCriteriaViewModelsUpdated != null)
			{
				MyCriteriaViewModelsUpdated(this, new EventData<SchemaMyCriteria>(myCriteriaVM));
			}
		}

		/// <summary>
		/// Results get the same handlers as the stored criteria, so selecting an item in a search
		/// list updates the saved set.
		/// </summary>
		public async Task<SchemaCourseEventCollection> SearchCourseEvents(string searchTerm, long offset, long limit)
		{
			var res = await ServiceFactory.Instance.ScheduleService.SearchCourseEvents(searchTerm, offset, limit);
			AddPropertyChangeHandlers(res.CourseEvents);
			return res;
		}

		public async Task<SchemaStudentGroupCollection> SearchStudentGroups(string searchTerm, long offset, long limit)
		{
			var res = await ServiceFactory.Instance.ScheduleService.SearchStudentGroups(searchTerm, offset, limit);
			AddPropertyChangeHandlers(res.StudentGroups);
			return res;
		}

		internal void TrySaveCriteria()
		{
			ServiceFactory.Instance.ScheduleService.TrySaveCriteria();
		}


		public async Task CleanOnLogoutAsync()
		{
			try
			{
				await _SchemaMyCriteriaContextLock.WaitAsync();
				_SchemaMyCriteriaContext = null;
			}
			finally
			{
				_SchemaMyCriteriaContextLock.Release();
			}
		}

		/// <summary>
		/// Unlike GetSchemaMyCriteriaContextAsync, this always fetches anew and replaces any cached
		/// context.
		/// </summary>
		public async Task<SchemaMyCriteria> GetMyCriteriaViewModelAsync()
		{
			try
			{
				await _SchemaMyCriteriaContextLock.WaitAsync();
				var myCriteria = await ServiceFactory.Instance.ScheduleService.GetMyCriteriaFromDbOrDownloadAsync();
				AddPropertyChangeHandlers(myCriteria);
				_SchemaMyCriteriaContext = new SchemaMyCriteriaContext() { MyCriteria = myCriteria };
				return myCriteria;
			}
			finally
			{
				_SchemaMyCriteriaContextLock.Release();
			}
		}

		private async Task<SchemaMyCriteriaContext> GetSchemaMyCriteriaContextAsync()
		{
			try
			{
				await _SchemaMyCriteriaContextLock.WaitAsync();
				if (_SchemaMyCriteriaContext == null)
				{
					var myCriteria = await ServiceFactory.Instance.ScheduleService.GetMyCriteriaFromDbOrDownloadAsync();
					AddPropertyChangeHandlers(myCriteria);
					_SchemaMyCriteriaContext = new SchemaMyCriteriaContext() { MyCriteria = myCriteria };
				}
				return _SchemaMyCriteriaContext;
			}
			finally
			{
				_SchemaMyCriteriaContextLock.Release();
			}	
		}

		/// <summary>
		/// Does nothing once the context has been cleared, so a save that finishes after logout
		/// writes nothing.
		/// </summary>
		private async Task SaveSchemaMyCriteriaContextAsync()
		{
			try
			{
				await _SchemaMyCriteriaContextLock.WaitAsync();
				if (_SchemaMyCriteriaContext != null)
				{
					var myCriteria = _SchemaMyCriteriaContext.MyCriteria;
					myCriteria.LastModified = DateTime.Now;
					await ServiceFactory.Instance.ScheduleService.SaveMyCriteriaToDbAsync(myCriteria);
				}
			}
			finally
			{
				_SchemaMyCriteriaContextLock.Release();
			}
		}

		void AddPropertyChangeHandlers(SchemaMyCriteria myCriteria)
		{
			if (myCriteria != null)
			{
				AddPropertyChangeHandlers(myCriteria.CourseEvents);
				AddPropertyChangeHandlers(myCriteria.StudentGroups);
			}
		}

		/// <summary>
		/// Groups are hooked only when HasGroups is true, so a course's groups raise no handler
		/// otherwise.
		/// </summary>
		void AddPropertyChangeHandlers(List<SchemaCourseEventWithGroups> courseEvents)
		{
			if (courseEvents != null)
			{
				foreach (var courseEvent in courseEvents)
				{
					courseEvent.PropertyChanged += CourseEventPropertyChangedHandler;
					if (courseEvent.HasGroups && courseEvent.StudentGroups != null)
					{
						foreach (var studentGroup in courseEvent.StudentGroups)
						{
							studentGroup.PropertyChanged += StudentGroupPropertyChangedHandler;
						}
					}
				}
			}
		}

		void AddPropertyChangeHandlers(List<SchemaStudentGroupWithCourseEvents> studentGroups)
		{
			if (studentGroups != null)
			{
				foreach (var studentGroup in studentGroups)
				{
					studentGroup.PropertyChanged += StudentGroupPropertyChangedHandler;
					if (studentGroup.CourseEvents != null)
					{
						foreach (var courseEvent in studentGroup.CourseEvents)
						{
							courseEvent.PropertyChanged += CourseEventPropertyChangedHandler;
						}
					}
				}
			}
		}

		private async void CourseEventPropertyChangedHandler(object sender, PropertyChangedEventArgs e)
		{
			var courseEvent = (SchemaCourseEvent)sender;
			if ("Selected".Equals(e.PropertyName))
			{
				// The lock is held only while fetching the context; the selection logic itself
				// runs outside it.
				var myCriteriaContext = (await GetSchemaMyCriteriaContextAsync()).Enter();
				bool doLeave = false;
				try
				{
					DidSelectCourseEvent(courseEvent, myCriteriaContext.MyCriteria);
				}
				finally
				{
					doLeave = myCriteriaContext.Leave();
				}

				// Nested changes raised by the cascade reach here with Leave returning false, so
				// only one save follows a whole chain of changes.
				if (doLeave)
				{
					await SaveSchemaMyCriteriaContextAsync();
				}

			}
		}

		private async void StudentGroupPropertyChangedHandler(object sender, PropertyChangedEventArgs e)
		{
			var studentGroup = (SchemaStudentGroup)sender;
			if ("Selected".Equals(e.PropertyName))
			{
				var myCriteriaContext = (await GetSchemaMyCriteriaContextAsync()).Enter();
				bool doLeave = false;
				try
				{
					DidSelectStudentGroup(studentGroup, myCriteriaContext.MyCriteria);
				}
				finally
				{
					doLeave = myCriteriaContext.Leave();
				}

				if (doLeave)
				{
					await SaveSchemaMyCriteriaContextAsync();
				}
			}
		}

		/// <summary>
		/// The first block keeps list membership. Take a selected search result with ExtID E. If no
		/// saved course has E, it is added and the list is re-sorted by CourseCode. If a different
		/// saved object has E, its Selected is copied over, which fires its own handler. If the
		/// sender is the saved object itself and is now deselected, it is removed unless
		/// IsCourseFromRegistrations.
		/// </summary>
		void DidSelectCourseEvent(SchemaCourseEvent courseEvent, SchemaMyCriteria myCriteria)
		{
			if (courseEvent is SchemaCourseEventWithGroups)
			{
				var myCourseEventViewModels = myCriteria.CourseEvents;
				var courseEventViewModel = myCourseEventViewModels.Where(ce => ce.ExtID.Equals(courseEvent.ExtID)).FirstOrDefault();
				if (courseEventViewModel != null)
				{
					if (courseEventViewModel == courseEvent)
					{
						if (!courseEventViewModel.Selected && !courseEventViewModel.IsCourseFromRegistrations)
						{
							myCourseEventViewModels.Remove(courseEventViewModel);
						}
					}
					else {
						courseEventViewModel.Selected = courseEvent.Selected;
					}
				}
				else {
					if (courseEvent.Selected)
					{
						var courseEventWithGroups = courseEvent as SchemaCourseEventWithGroups;
						if (courseEventWithGroups != null)
						{
							myCourseEventViewModels.Add(courseEventWithGroups);
							myCourseEventViewModels.Sort((x, y) => string.Compare(x.CourseCode, y.CourseCode));
						}
					}
				}
			}

			// Deselecting a course clears all its groups. Selecting a leaf course selects its
			// parent group and marks the matching saved courses HalfSelected. Deselecting a leaf
			// clears HalfSelected only when no saved group still selects it, explicitly or
			// implicitly.
			if (courseEvent is SchemaCourseEventWithGroups)
			{
				var courseEventLeaf = courseEvent as SchemaCourseEventWithGroups;
				if (!courseEventLeaf.Selected)
				{
					if (courseEventLeaf.StudentGroups != null)
					{
						foreach (var item in courseEventLeaf.StudentGroups)
						{
							item.Selected = false;
						}
					}
				}
			}
			else if (courseEvent is SchemaCourseEventLeaf)
			{
				var courseEventLeaf = courseEvent as SchemaCourseEventLeaf;
				if (courseEventLeaf.Selected)
				{
					courseEventLeaf.ParentStudentGroup.Selected = true;
				}


				if (courseEventLeaf.Selected)
				{
					myCriteria.CourseEvents.Where(ce => ce.ExtID.Equals(courseEvent.ExtID)).ForEach(ce => ce.HalfSelected = true);
				}
				else {
					if (!myCriteria.StudentGroups.Exists(g => g.IsCourseEventSelectedOrImplicitelySelected(courseEvent)))
					{
						myCriteria.CourseEvents.Where(ce => ce.ExtID.Equals(courseEvent.ExtID)).ForEach(ce => ce.HalfSelected = false);
					}
				}
			}
		}

		/// <summary>
		/// Follows the same membership rules as DidSelectCourseEvent. Removal is skipped only when
		/// IsRegisteredOnProgram is true; null or false both allow it.
		/// </summary>
		void DidSelectStudentGroup(SchemaStudentGroup studentGroup, SchemaMyCriteria myCriteria)
		{
			if (studentGroup is SchemaStudentGroupWithCourseEvents)
			{
				var myStudentGroupViewModels = myCriteria.StudentGroups;
				var studentGroupViewModel = myStudentGroupViewModels.Where(sg => sg.ExtID.Equals(studentGroup.ExtID)).FirstOrDefault();
				if (studentGroupViewModel != null)
				{
					if (studentGroupViewModel == studentGroup)
					{
						if (!studentGroupViewModel.Selected)
						{
							if (studentGroupViewModel.IsRegisteredOnProgram != true)
							{
								myStudentGroupViewModels.Remove(studentGroupViewModel);
							}
						}
					}
					else {
						studentGroupViewModel.Selected = studentGroup.Selected;
					}
				}
				else {
					if (studentGroup.Selected)
					{
						var studentGroupWithCourseEvents = studentGroup as SchemaStudentGroupWithCourseEvents;
						if (studentGroupWithCourseEvents != null)
						{
							myStudentGroupViewModels.Add(studentGroupWithCourseEvents);
							myStudentGroupViewModels.Sort((x, y) => string.Compare(x.GroupCode, y.GroupCode));
						}
					}
				}
			}

			if (studentGroup is SchemaStudentGroupWithCourseEvents)
			{
				var studentGroupLeaf = studentGroup as SchemaStudentGroupWithCourseEvents;
				if (studentGroupLeaf.Selected)
				{
					if (studentGroupLeaf.CourseEvents != null)
					{
						// Selecting a group selects all its courses only when none is selected
						// yet. With 3 courses and 1 already selected, the count is 1, so the
						// existing choice is kept.
						if (studentGroupLeaf.CourseEvents.Where(x => x.Selected).Count() == 0)
						{
							foreach (var item in studentGroupLeaf.CourseEvents)
							{
								item.Selected = true;
							}
						}
					}
				}
				else
				{
					if (studentGroupLeaf.CourseEvents != null)
					{
						foreach (var item in studentGroupLeaf.CourseEvents)
						{
							item.Selected = false;
						}
					}
				}
			}
			else if (studentGroup is SchemaStudentGroupLeaf)
			{
				var studentGroupLeaf = studentGroup as SchemaStudentGroupLeaf;

				if (studentGroupLeaf.Selected)
				{
					// A leaf group cannot stay selected under an unselected course, so this forces
					// the parent course on.
					studentGroupLeaf.ParentCourseEvent.Selected = true;
				}

			}

			// Runs after every group change, selected or not, so the parent group's HalfSelected
			// always reflects its children.
			if (studentGroup.HasParentStudentGroup)
			{
				studentGroup.ParentStudentGroup.UpdateHalfSelected();
			}
		}
	}
}
