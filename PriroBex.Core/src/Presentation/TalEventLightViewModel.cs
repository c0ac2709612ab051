/*
 * Wraps a TALEventLight as a bindable view model by copying its fields, and adds four read-only
 * flags. These flags decide whether the book or the unbook computer button layout is shown and
 * whether it is enabled. The overridden change notification raises the dependent flags whenever
 * one of their three source properties changes, so bound buttons follow the event's state.
 */
using PriroBex.Core.Http;
using Xamarin.Forms;
using PriroBex.Core.Model;

namespace PriroBex.Core.Presentation
{
    public class TalEventLightViewModel : TALEventLight
    {
        /// <summary>
        /// Every property listed here is copied from the given event; any property of TALEventLight
        /// not listed keeps its default.
        /// </summary>
        public TalEventLightViewModel(TALEventLight preBooking)
        {
            DataTimestamp = preBooking.DataTimestamp;
            EventId = preBooking.EventId;
            DateString = preBooking.DateString;
            CourseCode = preBooking.CourseCode;
            CourseNameSV = preBooking.CourseNameSV;
            CourseNameEN = preBooking.CourseNameEN;
            TestCode = preBooking.TestCode;
            CourseLabelEN = preBooking.CourseLabelEN;
            CourseLabelSV = preBooking.CourseLabelSV;
            Locality = preBooking.Locality;
            FormatedDateString = preBooking.FormatedDateString;
            TestNameSV = preBooking.TestNameSV;
            TestNameEN = preBooking.TestNameEN;
            TestPoints = preBooking.TestPoints;
            IsBookable = preBooking.IsBookable;
            IsDigitalExamination = preBooking.IsDigitalExamination;
            PossibleSpecialNeedStudentIds = preBooking.PossibleSpecialNeedStudentIds;
            SavedSpecialNeedStudentIds = preBooking.SavedSpecialNeedStudentIds;
            CanRequestComputer = preBooking.CanRequestComputer;
            ShowRequestComputer = preBooking.ShowRequestComputer;
            IsPnrRequestingComputer = preBooking.IsPnrRequestingComputer;

            CanEditSpecialNeeds = preBooking.CanEditSpecialNeeds;
            CanSeeSpecialNeeds = preBooking.CanSeeSpecialNeeds;
        }

        /// <summary>
        /// The book and unbook layouts split on IsPnrRequestingComputer: with ShowRequestComputer
        /// true and IsPnrRequestingComputer false the book layout shows, and CanRequestComputer
        /// false then leaves it shown but disabled.
        /// </summary>
        public virtual bool ShouldShowBookComputerButtonLayout
        {
            get { return ShowRequestComputer && !IsPnrRequestingComputer; }
        }

        public virtual bool BookComputerButtonEnabled
        {
            get { return CanRequestComputer && !IsPnrRequestingComputer; }
        }

        public virtual bool ShouldShowUnbookComputerButtonLayout
        {
            get { return ShowRequestComputer && IsPnrRequestingComputer; }
        }

        public virtual bool UnbookComputerButtonEnabled
        {
            get { return CanRequestComputer && IsPnrRequestingComputer; }
        }

        /// <summary>
        /// Raising a derived name calls this override again, but those names match no branch, so
        /// the recursion stops after one level; IsPnrRequestingComputer feeds all four flags, hence
        /// it raises all four.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(CanRequestComputer))
            {
                OnPropertyChanged(nameof(BookComputerButtonEnabled));
                OnPropertyChanged(nameof(UnbookComputerButtonEnabled));
            }
            else if (propertyName == nameof(ShowRequestComputer))
            {
                OnPropertyChanged(nameof(ShouldShowBookComputerButtonLayout));
                OnPropertyChanged(nameof(ShouldShowUnbookComputerButtonLayout));
            }
            else if (propertyName == nameof(IsPnrRequestingComputer))
            {
                OnPropertyChanged(nameof(BookComputerButtonEnabled));
                OnPropertyChanged(nameof(UnbookComputerButtonEnabled));
                OnPropertyChanged(nameof(ShouldShowBookComputerButtonLayout));
                OnPropertyChanged(nameof(ShouldShowUnbookComputerButtonLayout));
            }
        }
    }
}
