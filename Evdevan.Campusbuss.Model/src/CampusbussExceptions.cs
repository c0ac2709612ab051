/*
 * Defines an exception hierarchy under one abstract base, so callers can catch every library
 * failure with a single handler or catch the derived types to tell reachability, contract-misuse
 * and internal faults apart. Each type passes its message and inner exception unchanged to
 * System.Exception.
 */
using System;

namespace Evdevan.Campusbuss.Model
{
    /// <summary>
    /// Represents a campusbuss exception
    /// </summary>
    public abstract class CampusbussException : Exception
    {
        /// <summary>
        /// Because the class is abstract, only derived types run this constructor. There is no
        /// parameterless overload, so every throw site must supply both arguments.
        /// </summary>
        public CampusbussException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Represents a campusbuss reachability exception
    /// </summary>
    public class CampusbussReachabilityException : CampusbussException
    {
        /// <summary>
        /// The wrapped cause stays available through InnerException for diagnosis.
        /// </summary>
        public CampusbussReachabilityException(string message, Exception innerException) :
            base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Represents a CampusbussContractException; this exception type indicates incorrect usage of the campusbuss
    /// model, e.g. setting a property value to an incorrect value.
    /// </summary>
    public class CampusbussContractException : CampusbussException
    {
        public CampusbussContractException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Represents a CampusbussInternalErrorException; this exception type indicates internal pre-conditions not being
    /// met within Campusbuss.
    /// </summary>
    public class CampusbussInternalErrorException : CampusbussException
    {
        public CampusbussInternalErrorException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
