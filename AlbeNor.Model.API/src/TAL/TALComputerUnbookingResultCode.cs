/*
 * Maps the status strings from computer unbooking onto shared instances. Each constructor fills a
 * static index, and the explicit cast and FromString read it, throwing InvalidCastException for
 * unknown strings. Comparison uses the stored string.
 */
using System;
using System.Collections.Generic;

namespace AlbeNor.Model.API.TAL
{
	public sealed class TALComputerUnbookingResultCode
	{
		private readonly string name;
		public string Name { get { return name; } }

		public TALComputerUnbookingResultCode(string name)
		{
			this.name = name;
			// A repeated name overwrites the entry, so later casts return the newest instance.
			index[name] = this;
		}

		public static explicit operator TALComputerUnbookingResultCode(string str)
		{
			TALComputerUnbookingResultCode value;
			if ( index.TryGetValue( str, out value ) )
				return value;
			throw new InvalidCastException();
		}

		public static TALComputerUnbookingResultCode FromString(string str)
		{
			return (TALComputerUnbookingResultCode)str;
		}

		public override string ToString()
		{
			return name;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			var typesafe = obj as TALComputerUnbookingResultCode;
			// An Ok from TALComputerBookingResultCode becomes null here and is not equal to this
			// type's Ok.
			if ((object)typesafe == null)
				return false;
			return name.Equals(typesafe.name);
		}

		public override int GetHashCode()
		{
			return name.GetHashCode();
		}

		public static bool operator ==(TALComputerUnbookingResultCode a, TALComputerUnbookingResultCode b)
		{
			if (object.ReferenceEquals(a, b))
				return true;
			// Casting to object keeps this null check from calling this operator again.
			if (((object)a == null) || ((object)b == null))
				return false;
			return a.name.Equals(b.name);
		}

		public static bool operator !=(TALComputerUnbookingResultCode a, TALComputerUnbookingResultCode b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Must stay above the named instances, because their constructors write into it while
		/// static fields initialize in order.
		/// </summary>
		readonly static Dictionary<string, TALComputerUnbookingResultCode> index = new Dictionary<string, TALComputerUnbookingResultCode>();

		/// <summary>
		/// The unbooking has been performed
		/// </summary>
		public static readonly TALComputerUnbookingResultCode Ok = new TALComputerUnbookingResultCode("Ok");
		/// <summary>
		/// The unbooking to this computer is currently closed
		/// </summary>
		public static readonly TALComputerUnbookingResultCode ErrorBookedNotAllowed = new TALComputerUnbookingResultCode("ErrorBookedNotAllowed");
		/// <summary>
		/// Unexpected internal error
		/// </summary>
		public static readonly TALComputerUnbookingResultCode InternalError = new TALComputerUnbookingResultCode("InternalError");
	}
}
