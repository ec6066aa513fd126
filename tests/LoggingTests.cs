using System;
using System.IO;
using CALBETEC.Mercury.Common;
using Xunit;

namespace CALBETEC.Mercury.Common.Tests
{
	public class LoggingTests
	{
		[Fact]
		public void ErrorDescriptionComesFromCommonStrings()
		{
			MercuryException ex = new MercuryException(MercuryErrorCode.DatabaseError);
			Assert.Equal((int)MercuryErrorCode.DatabaseError, ex.ErrorID);
			Assert.Equal("An error occurred while accessing the database.", ex.Message);
		}
	}
}
