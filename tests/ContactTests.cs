/*
 * Tests saving and loading the Address, Phone and Email contact records against the database,
 * including updates, deletes, a rolled-back transaction and input that is rejected. Each test
 * takes a new owner ID from a counter, so Fill finds only rows that test saved. A record is saved,
 * then read back through Fill into a new instance and its fields are compared.
 */
using System;
using System.Data;
using CALBETEC.Mercury.Common;
using CALBETEC.Mercury.Common.Data;
using Xunit;

namespace CALBETEC.Mercury.Common.Tests
{
	public class ContactTests
	{
		/// <summary>
		/// A new counter value for each test keeps its rows apart from earlier runs and from other
		/// tests.
		/// </summary>
		private static int NewOwner()
		{
			return DataAccess.GetNextCounter("TEST_OWNER");
		}

		[Fact]
		public void AddressSavesUpdatesAndFills()
		{
			int owner = NewOwner();
			Address address = new Address();
			address.AddressType = (int)Address.ProtectedAddressTyps.Home;
			address.IndvOrgID = owner;
			address.IndvOrgTypeCode = "U";
			address.PrimaryInd = 1;
			address.StreetAddress = "12 Rose Lane";
			address.CityName = "Springfield";
			address.StateProvinceName = "IL";
			address.PostalCode = "62704";
			address.Description = "Side door";
			int id = address.Save();
			Assert.True(id > 0);

			// With ID set, the second Save updates the same row and is expected to return the same
			// ID instead of inserting.
			address.ID = id;
			address.StreetAddress = "14 Rose Lane";
			Assert.Equal(id, address.Save());

			Address home = new Address();
			home.Fill((int)Address.ProtectedAddressTyps.Home, "U", owner);
			Assert.Equal(id, home.ID);
			Assert.Equal("14 Rose Lane", home.StreetAddress);
			Assert.Equal("62704", home.PostalCode);
			Assert.Equal((short)1, home.PrimaryInd);
			Assert.Equal("Side door", home.Description);

			Address primary = new Address();
			// Fill without an address type is expected to find the owner's primary address, here
			// the one home address saved above.
			primary.Fill("U", owner);
			Assert.Equal(id, primary.ID);
			Assert.Equal("Springfield", primary.CityName);
			Assert.Equal("Side door", primary.Description);

			// No work address exists for this owner, so the typed Fill is expected to throw.
			Assert.Throws<MercuryException>(() => new Address().Fill((int)Address.ProtectedAddressTyps.Work, "U", owner));
		}

		[Fact]
		public void AddressSavedInARolledBackTransactionLeavesNothing()
		{
			int owner = NewOwner();
			MercuryDataTransaction transaction = new MercuryDataTransaction(Database.Store);
			Address address = new Address();
			address.AddressType = (int)Address.ProtectedAddressTyps.Work;
			address.IndvOrgID = owner;
			address.IndvOrgTypeCode = "U";
			address.PrimaryInd = 1;
			Assert.True(address.Save(transaction) > 0);
			transaction.Rollback();

			Address primary = new Address();
			primary.Fill("U", owner);
			// After the rollback the insert is gone; this Fill finds nothing and leaves ID at -1
			// instead of throwing, unlike the typed Fill above.
			Assert.Equal(-1, primary.ID);
		}

		[Fact]
		public void PhoneSavesFormattedFillsAndDeletes()
		{
			int owner = NewOwner();
			Phone phone = new Phone();
			phone.PhoneType = 1;
			phone.IndvOrgID = owner;
			phone.IndvOrgType = "U";
			phone.PrimaryIndicator = 1;
			phone.PhoneNumber = "3125551234";
			phone.Description = "Shop line";
			// The setter is expected to format the ten digits as (312)555-1234 before anything is
			// saved.
			Assert.Equal("(312)555-1234", phone.PhoneNumber);
			int id = phone.Save();
			Assert.True(id > 0);

			Phone loaded = new Phone();
			loaded.Fill(1, "U", owner);
			Assert.Equal(id, loaded.ID);
			Assert.Equal("(312)555-1234", loaded.PhoneNumber);
			Assert.Equal(1, loaded.PrimaryIndicator);
			Assert.Equal("Shop line", loaded.Description);

			Assert.True(loaded.Delete());
			// The second Delete returns false because the row is already gone.
			Assert.False(loaded.Delete());

			Phone orphan = new Phone();
			orphan.PhoneNumber = "5551234";
			// Save is expected to return -1, not throw, for a phone with no owner set and a
			// seven-digit number.
			Assert.Equal(-1, orphan.Save());
		}

		[Fact]
		public void EmailSavesValidAddressesAndFills()
		{
			int owner = NewOwner();
			Email email = new Email();
			email.IndvOrgID = owner;
			email.IndvOrgType = "U";
			email.EmailAddress = "orders@shop.com";
			int id = email.Save();
			Assert.True(id > 0);

			Email loaded = new Email();
			loaded.Fill("U", owner);
			Assert.Equal(id, loaded.ID);
			Assert.Equal("orders@shop.com", loaded.EmailAddress);

			Email invalid = new Email();
			invalid.IndvOrgID = owner;
			invalid.IndvOrgType = "U";
			invalid.EmailAddress = "orders at shop";
			// A value not in name@domain form is expected to make Save return -1 rather than
			// throw.
			Assert.Equal(-1, invalid.Save());
		}
	}
}
