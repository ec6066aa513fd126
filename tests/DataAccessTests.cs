using System;
using System.Data;
using CALBETEC.Mercury.Common;
using CALBETEC.Mercury.Common.Data;
using Xunit;

namespace CALBETEC.Mercury.Common.Tests
{
	public class DataAccessTests
	{
		[Fact]
		public void GetNextCounterCountsUp()
		{
			int first = DataAccess.GetNextCounter("TEST_COUNTER");
			Assert.Equal(first + 1, DataAccess.GetNextCounter("TEST_COUNTER"));
		}
	}
}
