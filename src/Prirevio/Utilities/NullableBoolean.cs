using UnityEngine;

namespace Prirevio.Utilities
{
	/// <summary>
	/// Static class to ease the use of a nullable boolean
	/// Normally these would be packaged together with a bool value and hasValue, but since no primitive data types can be put together the data should be handled separately
	/// Base use would be to combine the nullableBool with a bool and isIgnored or something similar
	///
	/// Looks like this these can be serialized normally without a serialized property attribute
	/// </summary>
	public static class NullableBoolean
	{
		/// <summary>
		/// Converts a NullableBooleanType to a nullable bool
		/// </summary>
		/// <param name="nullableBoolType">The nullableBoolType</param>
		/// <returns>The nullable bool</returns>
		public static bool? Convert(NullableBooleanType nullableBoolType)
		{
			// Any value that is not True or False, including undefined enum values, maps to null.
			bool? val = null;
			switch(nullableBoolType)
			{
			 case NullableBooleanType.True:
				 val = true;
				 break;
			 case NullableBooleanType.False:
				 val = false;
				 break;
			 case NullableBooleanType.Null:
			 default:
				 val = null;
				 break;
			}

			return val;
		}
        
		/// <summary>
		/// Converts a nullable bool to a NullableBooleanType
		/// </summary>
		/// <param name="nullableBool">The nullable bool to convert.</param>
		/// <returns>The NullableBooleanType.</returns>
		public static NullableBooleanType Convert(bool? nullableBool)
		{
			// This is the exact reverse of the other Convert, so converting back and forth keeps
			// the value.
			if (nullableBool.HasValue)
			{
				return nullableBool.Value ? NullableBooleanType.True : NullableBooleanType.False;
			}
			
			return NullableBooleanType.Null;
		}
	}
}
