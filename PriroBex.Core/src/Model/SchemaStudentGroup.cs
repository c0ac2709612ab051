using System.Collections.Generic;
using System.ComponentModel;

using Newtonsoft.Json;

using PriroBex.Core.Presentation;
using PriroBex.Core.Util;

namespace PriroBex.Core.Model
{
	public class SchemaStudentGroup : INotifyPropertyChanged
	{
		public const string LocalizedGroupNameProperty = "LocalizedGroupName";

		bool _Selected;
		bool _HalfSelected;

		public SchemaStudentGroup ()
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public string ExtID { get; set; }

		public bool Selected
		{
			get { return _Selected; }
			set {
				if (_Selected != value) {
					_Selected = value;
					OnSelectionChanged (nameof (Selected));
				}
			}
		}

		/// <summary>
		/// Selected through a chosen course (search results) or through chosen child groups.
		/// </summary>
		public bool HalfSelected
		{
			get { return _HalfSelected; }
			set {
				if (_HalfSelected != value) {
					_HalfSelected = value;
					OnSelectionChanged (nameof (HalfSelected));
				}
			}
		}

		public int GroupId { get; set; }
		public int ParentGroupId { get; set; }

		public string GroupCode { get; set; }
		public string GroupNameSV { get; set; }
		public string GroupNameEN { get; set; }
		public string GroupLabelSV { get; set; }
		public string GroupLabelEN { get; set; }

		public bool IsSubGroup { get; set; }
		public bool? IsRegisteredOnProgram { get; set; }

		// Parent and child links are rebuilt after loading (ScheduleDao), so they are not saved.
		[JsonIgnoreAttribute]
		public SchemaStudentGroup ParentStudentGroup { get; set; }

		[JsonIgnoreAttribute]
		public List<SchemaStudentGroup> ChildStudentGroups { get; set; }

		[JsonIgnoreAttribute]
		public bool HasParentStudentGroup
		{
			get { return ParentStudentGroup != null; }
		}

		[JsonIgnoreAttribute]
		public bool HasChildStudentGroups
		{
			get { return ChildStudentGroups != null && ChildStudentGroups.Count > 0; }
		}

		[JsonIgnoreAttribute]
		public string LocalizedGroupName
		{
			get {
				var name = LocUtil.LocaleString (GroupNameSV, GroupNameEN);
				return string.IsNullOrEmpty (name) ? LocUtil.LocaleString (GroupLabelSV, GroupLabelEN) : name;
			}
		}

		/// <summary>
		/// Icon for the group's own selection (child groups editor).
		/// </summary>
		[JsonIgnoreAttribute]
		public string ListViewImageName
		{
			get { return Selected ? ImageUtil.IcStarImageName : ImageUtil.IcStarBorderImageName; }
		}

		/// <summary>
		/// Icon in the list of top groups, which also shows a half selection.
		/// </summary>
		[JsonIgnoreAttribute]
		public string RootListViewImageName
		{
			get {
				if (Selected) {
					return ImageUtil.IcStarImageName;
				}
				return HalfSelected ? ImageUtil.IcStarHalfImageName : ImageUtil.IcStarBorderImageName;
			}
		}

		/// <summary>
		/// Half selected when at least one child group is selected.
		/// </summary>
		public void UpdateHalfSelected ()
		{
			HalfSelected = HasChildStudentGroups && ChildStudentGroups.Exists (g => g.Selected);
		}

		void OnSelectionChanged (string propertyName)
		{
			PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (propertyName));
			PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof (ListViewImageName)));
			PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (nameof (RootListViewImageName)));
		}
	}
}
