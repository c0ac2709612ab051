/*
 * Holds the display data for one exam event and raises change notifications for the interface. The
 * localized name and label are computed on each read from the Swedish and English names, the code
 * and the credit points. The special-needs id arrays and the computer-request flags are stored in
 * private fields. Their setters raise PropertyChanged only when the value really changes, and
 * SpecialNeedsSubLabel is recomputed from both arrays.
 */
using PriroBex.Core.Util;
using System.ComponentModel;
using System.Linq;

namespace PriroBex.Core.Model
{
    public abstract class TALEventLight : TALEventMetadata, INotifyPropertyChanged
    {

        /// <summary>
        /// Evaluates to 180; the constructor copies it into the inherited _ttl.
        /// </summary>
        public const long TALEventTTL = 3 * 60;
        public virtual TALEventType TALEventType { get; }


        /// <summary>
        /// Seeds the inherited _ttl with TALEventTTL so every instance starts with the same value.
        /// </summary>
        public TALEventLight()
        {
            _ttl = TALEventTTL;
        }

        public const string TestNameSVProperty = "TestNameSV";
        public const string TestNameENProperty = "TestNameEN";
        public const string TestPointsProperty = "TestPoints";
        public const string IsBookableProperty = "IsBookable";
        public const string IsDigitalExaminationProperty = "IsDigitalExamination";

        /// <summary>
        /// Returns one of the two property-name constants, chosen by LocUtil.LocaleString in the
        /// same way LocalizedTestName chooses between the names. A notification or binding can then
        /// target whichever name property is shown.
        /// </summary>
        public static string LocalizedTestNameProperty
        {
            get
            {
                return LocUtil.LocaleString(TestNameSVProperty, TestNameENProperty);
            }
        }

        public string LocalizedTestName
        {
            get
            {
                return LocUtil.LocaleString(TestNameSV, TestNameEN);
            }
        }

        /// <summary>
        /// For example, TestCode "AB12", name "Algebra" and TestPoints 7.5 give "AB12: Algebra (7.5
        /// hp)".
        /// </summary>
        public string LocalizedTestLabel
        {
            get
            {
                var label = $"{TestCode}: {LocalizedTestName}";
                // When TestPoints is null, zero or negative, the label ends after the name.
                if (TestPoints != null && TestPoints > 0)
                {
                    label += $" ({TestPoints} hp)";
                }
                return label;
            }
        }

        public string TestNameSV { get; set; }
        public string TestNameEN { get; set; }
        public decimal? TestPoints { get; set; }

        public bool IsBookable { get; set; }
        public bool IsDigitalExamination { get; set; }

        
        /// <summary>
        /// These fields back the notifying properties below.
        /// </summary>
        private int[] _PossibleSpecialNeedStudentIds;
        private int[] _SavedSpecialNeedStudentIds;
        private bool _CanRequestComputer;
        private bool _ShowRequestComputer;
        private bool _IsPnrRequestingComputer;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Ignores order and compares values as sets. Two null arrays or the same reference are
        /// equal, and exactly one null is unequal. Otherwise the lengths must match and neither
        /// array may hold a value the other lacks. For example, {1,1,2} and {1,2,2} have length 3
        /// and empty Except results both ways, so they count as equal.
        /// </summary>
        private static bool ArrayEquals(int[] a1, int[] a2)
        {
            if (a1 == a2)
            {
                return true;
            }

            if ((a1 == null && a2 != null) || (a1 != null && a2 == null))
            {
                return false;
            }

            return a1.Length == a2.Length && !a1.Except(a2).Any() && !a2.Except(a1).Any();
        }

        public int[] PossibleSpecialNeedStudentIds
        {
            get
            {
                return _PossibleSpecialNeedStudentIds;
            }
            set
            {
                // If the new array counts as equal, it is not stored, so the previous array and
                // its order stay in place.
                if (!ArrayEquals(_PossibleSpecialNeedStudentIds, value))
                {
                    _PossibleSpecialNeedStudentIds = value;
                    OnPropertyChanged(nameof(PossibleSpecialNeedStudentIds));
                    // SpecialNeedsSubLabel reads both arrays, so a change to either one must
                    // announce it too.
                    OnPropertyChanged(nameof(SpecialNeedsSubLabel));
                }
            }
        }

        public int[] SavedSpecialNeedStudentIds
        {
            get
            {
                return _SavedSpecialNeedStudentIds;
            }
            set
            {
                if (!ArrayEquals(_SavedSpecialNeedStudentIds, value))
                {
                    _SavedSpecialNeedStudentIds = value;
                    OnPropertyChanged(nameof(SavedSpecialNeedStudentIds));
                    OnPropertyChanged(nameof(SpecialNeedsSubLabel));
                }
            }
        }

        /// <summary>
        /// The boolean setters announce only their own name, since no computed property here reads
        /// them.
        /// </summary>
        public bool CanRequestComputer
        {
            get
            {
                return _CanRequestComputer;
            }
            set
            {
                if(_CanRequestComputer != value)
                {
                    _CanRequestComputer = value;
                    OnPropertyChanged(nameof(CanRequestComputer));
                }
            }
        }

        public bool ShowRequestComputer
        {
            get
            {
                return _ShowRequestComputer;
            }
            set
            {
                if (_ShowRequestComputer != value)
                {
                    _ShowRequestComputer = value;
                    OnPropertyChanged(nameof(ShowRequestComputer));
                }
            }
        }

        public bool IsPnrRequestingComputer
        {
            get
            {
                return _IsPnrRequestingComputer;
            }
            set
            {
                if (_IsPnrRequestingComputer != value)
                {
                    _IsPnrRequestingComputer = value;
                    OnPropertyChanged(nameof(IsPnrRequestingComputer));
                }
            }
        }

        public string SpecialNeedsSubLabel
        {
            get
            {
                // With 4 possible ids and SavedSpecialNeedStudentIds null, this returns "(0/4)". A
                // null or empty possible list gives an empty string.
                if(PossibleSpecialNeedStudentIds != null && PossibleSpecialNeedStudentIds.Length > 0)
                {
                    var nPossible = PossibleSpecialNeedStudentIds.Length;
                    var nSaved = SavedSpecialNeedStudentIds?.Length ?? 0;
                    return $"({nSaved}/{nPossible})";
                }

                return "";
            }
        }

        /// <summary>
        /// These plain auto-properties raise no change notification.
        /// </summary>
        public bool CanEditSpecialNeeds { get; set; }
        public bool CanSeeSpecialNeeds { get; set; }
    }
}
