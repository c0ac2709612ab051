/*
 * Wraps one typed value in EventArgs for event handlers.
 */
using System;

namespace PriroBex.Core.Util {
    public class EventData<T> : EventArgs {
        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        public T Data { get; private set; }
        public EventData ( T data ) {
            Data = data;
        }
    }
}
