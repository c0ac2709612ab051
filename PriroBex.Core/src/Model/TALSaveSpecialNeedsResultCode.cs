namespace PriroBex.Core.Model
{
    public enum TALSaveSpecialNeedsResultCode
    {
        Saved = 0,
        /// <summary>
        /// The list of specialNeedStudentIds contains one or more items
        /// for special needs existing for the student
        /// BUT one or more of them is of the kind specialNeedsOnly = false.
        /// (and one or more may have been saved). Ignore those kinds.
        /// </summary>
        WarnSpecialNeedNotValidForStudentAndExaminationSomeMightHaveBeenSaved = 1,
        ErrorExaminationIsClosedForBooking = 2,
        ErrorExaminationIsCancelled = 3,
        /// <summary>
        /// You must first book the student for the exam before the
        /// student can have any special needs saved.
        /// </summary>
        ErrorNoBooking = 4,

        /// <summary>
        /// The current semester cannot be found while retrieving
        /// the semester for the exam's utbildningSchemaId.
        /// </summary>
        ErrorNoSpecialNeedsTimePeriod = 5,

        /// <summary>
        /// Internal error
        /// </summary>
        InternalError = 6
    }
}
