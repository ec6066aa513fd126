using System;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Argument checks that components run before doing any work.
	/// </summary>
	public class Validation
	{
		private Validation()
		{
		}

		/// <summary>
		/// Throws ArgumentNullException when the value is null.
		/// </summary>
		/// <param name="name">Name of the argument being checked.</param>
		/// <param name="value">The argument's value.</param>
		public static void ValidateObjectNotNull(string name, object value)
		{
			if (value == null)
				throw new ArgumentNullException(name);
		}

		/// <summary>
		/// Throws ArgumentNullException when the value is null and ArgumentException when it is empty.
		/// </summary>
		/// <param name="name">Name of the argument being checked.</param>
		/// <param name="value">The argument's value.</param>
		public static void ValidateStringNotEmpty(string name, string value)
		{
			ValidateObjectNotNull(name, value);
			if (value.Length == 0)
				throw new ArgumentException("The value may not be empty.", name);
		}
	}
}
